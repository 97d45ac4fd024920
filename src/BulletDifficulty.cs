/// <summary>
/// The preset difficulties, in the order of InfoController.difficulty. Anything past Insane is
/// custom.
/// </summary>
public enum BulletDifficulty
{
    Easy,
    Normal,
    Hard,
    Insane
}
