using UnityEngine;

/// <summary>
/// Holds only a SongButton reference and has no behaviour of its own.
/// </summary>
public class SongButtonHelper : MonoBehaviour
{
    public SongButton button;
}
