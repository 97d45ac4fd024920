/// <summary>
/// A min and max pair, set in the inspector or made in code.
/// </summary>
[System.Serializable]
public class Range
{
    public float min;
    public float max;

    public Range(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
