using UnityEngine;

/// <summary>
/// The controls that the controller cursor moves to from this one, one for each direction.
/// </summary>
public class ControllerCursorMove : MonoBehaviour
{
    public RectTransform up;
    public RectTransform down;
    public RectTransform left;
    public RectTransform right;
}
