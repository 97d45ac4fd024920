using System.Collections.Generic;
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

    /// <summary>
    /// Links the controls of a list top to bottom between the controls above and below it, and
    /// each sideways to left and right; an empty list links above and below to each other.
    /// </summary>
    public static void LinkList(List<GameObject> items, ControllerCursorMove above, ControllerCursorMove below, ControllerCursorMove left, ControllerCursorMove right)
    {
        for (int i = 0; i < items.Count; i++)
        {
            ControllerCursorMove move = items[i].GetComponent<ControllerCursorMove>();
            move.up = i > 0 ? items[i - 1].GetComponent<RectTransform>() : above.GetComponent<RectTransform>();
            move.down = i < items.Count - 1 ? items[i + 1].GetComponent<RectTransform>() : below.GetComponent<RectTransform>();
            move.left = left.GetComponent<RectTransform>();
            move.right = right.GetComponent<RectTransform>();
        }
        above.down = items.Count > 0 ? items[0].GetComponent<RectTransform>() : below.GetComponent<RectTransform>();
        below.up = items.Count > 0 ? items[items.Count - 1].GetComponent<RectTransform>() : above.GetComponent<RectTransform>();
    }
}
