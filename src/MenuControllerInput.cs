/*
 * Drives a menu with a game controller by parenting a shared cursor object under the selected UI
 * element and acting on that element. Enabling snaps the cursor to a start element, and each frame
 * Update reads the Back, Submit, slider and navigation inputs to press buttons, flip toggles, open
 * or confirm dropdowns and nudge sliders. A stick push asks findClosest for the neighbour stored
 * in the current element's ControllerCursorMove, and MoveCursor then reparents the cursor to that
 * neighbour. findClosest also scrolls an enclosing ScrollRect for elements inside grid layouts and
 * points the edge links of PlayMenu, DirectoryList and DirectoryMenu back at the element being
 * left. The cursor's parent is the only record of the selection, so anything else that reparents
 * the cursor changes what this component acts on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MenuControllerInput : MonoBehaviour
{
    /// <summary>
    /// Invoked on the Back button even when it is not interactable, unlike the Submit path.
    /// </summary>
    public Button backButton;
    /// <summary>
    /// Only the entry at startObj is read here; it must be in range or Reset and Update throw.
    /// </summary>
    public List<ControllerCursorMove> uiObjects = new List<ControllerCursorMove>();
    public int startObj;
    /// <summary>
    /// Cached from KeyController; its parent Transform is the currently selected element.
    /// </summary>
    Transform cursor;
    /// <summary>
    /// Edge latch that allows one navigation step per stick push; it is cleared by a step and set
    /// again only when both axes read exactly zero.
    /// </summary>
    bool move = true;
    /// <summary>
    /// True while a dropdown opened by Submit is showing, which reroutes the vertical axis to
    /// change its value.
    /// </summary>
    bool droppingDown;
    /// <summary>
    /// Accumulated stick travel for whole-number sliders, turned into one-unit steps.
    /// </summary>
    float add;

    void OnEnable()
    {
        Reset();
    }

    void Reset()
    {
        // Cached before the controller check so that Update has it if controller mode is switched
        // on after enabling.
        this.cursor = KeyController.instance.controllerCursor;
        if (!KeyController.instance.useController) return;
        if (!cursor.gameObject.activeInHierarchy)
        {
            cursor.gameObject.SetActive(true);
        }

        // Places the cursor on the start element each time the menu is enabled.
        MoveCursor(uiObjects[startObj].gameObject);
    }

    void Update()
    {
        if (!KeyController.instance.useController) return;
        // If something deactivated the cursor, it is reactivated and the selection restarts at the
        // start element.
        if (!KeyController.instance.controllerCursor.gameObject.activeInHierarchy)
        {
            KeyController.instance.controllerCursor.gameObject.SetActive(true);
            MoveCursor(uiObjects[startObj].gameObject);
        }

        if (Input.GetButtonDown("Back"))
        {
            backButton.onClick.Invoke();
        }

        // The cursor's parent is the selected element.
        GameObject cursorTo = cursor.parent.gameObject;
        if (cursorTo != null)
        {
            if (Input.GetButtonDown("Submit"))
            {
                // Button is checked before Toggle and Dropdown, so an object carrying several of
                // them is treated as a button.
                if (cursorTo.GetComponent<Button>() && cursorTo.GetComponent<Button>().interactable)
                {
                    cursorTo.GetComponent<Button>().onClick.Invoke();
                }
                else if (cursorTo.GetComponent<Toggle>())
                {
                    // Setting isOn through the property also raises the toggle's onValueChanged.
                    cursorTo.GetComponent<Toggle>().isOn = !(cursorTo.GetComponent<Toggle>().isOn);
                }
                else if (cursorTo.GetComponent<Dropdown>())
                {
                    Debug.Log(cursorTo.transform.name);
                    // The first Submit opens the list and the second confirms it: the current
                    // value is read, the list is hidden, listeners are fired with that value and
                    // the caption is refreshed.
                    if (!droppingDown)
                    {
                        cursorTo.GetComponent<Dropdown>().Show();
                        droppingDown = true;
                    }
                    else
                    {
                        int val = cursorTo.GetComponent<Dropdown>().value;
                        cursorTo.GetComponent<Dropdown>().Hide();
                        cursorTo.GetComponent<Dropdown>().onValueChanged.Invoke(val);
                        cursorTo.GetComponent<Dropdown>().RefreshShownValue();
                        droppingDown = false;
                    }
                }
            }
            else if (cursorTo.GetComponent<Slider>())
            {
                // Slider input runs only on frames without a Submit press, because this branch is
                // the else of the Submit check.
                if (cursorTo.GetComponent<Slider>().wholeNumbers == false)
                {
                    // Continuous sliders move by axis × seconds, so full tilt shifts the value by
                    // one unit per second.
                    cursorTo.GetComponent<Slider>().value += Input.GetAxis("ControllerSlider") * Time.deltaTime;
                }
                else
                {
                    // Releasing the axis drops any partial progress, so a short tap that never
                    // reaches a full unit does nothing.
                    if(Input.GetAxisRaw("ControllerSlider") == 0)
                    {
                        add = 0f;
                    }
                    // Full tilt adds 4 per second; at 60 fps that is about 0.067 a frame, so add
                    // reaches 1 after roughly 15 frames, giving about four steps per second.
                    add += Input.GetAxisRaw("ControllerSlider") * Time.deltaTime * 4f;
                    if(add <= -1f || add >= 1f)
                    {
                        cursorTo.GetComponent<Slider>().value += Mathf.RoundToInt(add);
                        add = 0f;
                    }
                }
            }
        }

        // While a dropdown is open, vertical pushes cycle its value and horizontal input is
        // ignored.
        if (droppingDown && cursorTo.GetComponent<Dropdown>())
        {
            int count = cursorTo.GetComponent<Dropdown>().options.Count;
            if (Input.GetAxisRaw("ControllerVertical") >= 1 && move)
            {
                // Up moves to the previous option and wraps: with 5 options, 3 becomes 2 and 0
                // becomes 4. The value is set silently and listeners are then invoked once with
                // it.
                cursorTo.GetComponent<Dropdown>().SetValueWithoutNotify(cursorTo.GetComponent<Dropdown>().value > 0 ? cursorTo.GetComponent<Dropdown>().value - 1 : count - 1);
                cursorTo.GetComponent<Dropdown>().onValueChanged.Invoke(cursorTo.GetComponent<Dropdown>().value);
                move = false;
            }
            else if (Input.GetAxisRaw("ControllerVertical") <= -1 && move)
            {
                // Down moves to the next option and wraps: with 5 options, 4 becomes 0.
                cursorTo.GetComponent<Dropdown>().SetValueWithoutNotify(cursorTo.GetComponent<Dropdown>().value < count - 1 ? cursorTo.GetComponent<Dropdown>().value + 1 : 0);
                cursorTo.GetComponent<Dropdown>().onValueChanged.Invoke(cursorTo.GetComponent<Dropdown>().value);
                move = false;
            }
        }
        else
        {
            // Raw axes must reach full deflection. Horizontal is tested first, so a full diagonal
            // moves sideways.
            if (Input.GetAxisRaw("ControllerHorizontal") >= 1 && move)
            {
                // On a slider with the slider axis fully deflected, horizontal navigation is
                // skipped and move stays true.
                if (!(cursorTo.GetComponent<Slider>() && Mathf.Abs(Input.GetAxisRaw("ControllerSlider")) >= 1))
                {
                    GameObject closest = findClosest(Vector2.right);
                    if (closest != null)
                    {
                        MoveCursor(closest);
                    }
                    // Cleared even when no neighbour exists, so a push at a dead end still has to
                    // be released before the next step.
                    move = false;
                }
            }
            else if (Input.GetAxisRaw("ControllerHorizontal") <= -1 && move)
            {
                if (!(cursorTo.GetComponent<Slider>() && Mathf.Abs(Input.GetAxisRaw("ControllerSlider")) >= 1))
                {
                    GameObject closest = findClosest(Vector2.left);
                    if (closest != null)
                    {
                        MoveCursor(closest);
                    }
                    move = false;
                }
            }

            else if (Input.GetAxisRaw("ControllerVertical") >= 1 && move)
            {
                GameObject closest = findClosest(Vector2.up);
                if (closest != null)
                {
                    MoveCursor(closest);
                }
                move = false;
            }
            else if (Input.GetAxisRaw("ControllerVertical") <= -1 && move)
            {
                GameObject closest = findClosest(Vector2.down);
                if (closest != null)
                {
                    MoveCursor(closest);
                }
                move = false;
            }
        }

        // Both axes must be exactly zero to re-arm navigation.
        if (Input.GetAxisRaw("ControllerHorizontal") == 0 && Input.GetAxisRaw("ControllerVertical") == 0)
        {
            move = true;
        }
    }

    /// <summary>
    /// Returns the neighbour in direction dir, read from the current element's
    /// ControllerCursorMove. Before returning it, this scrolls and relinks when the current element
    /// sits in a grid; it returns null when there is no neighbour.
    /// </summary>
    GameObject findClosest(Vector2 dir)
    {
        GameObject newObj = null;
        // An element without ControllerCursorMove has no links, so there is no move and no
        // scrolling.
        if (!cursor.parent.gameObject.GetComponent<ControllerCursorMove>())
        {
            return null;
        }
        // Reading .gameObject on an unassigned serialized reference throws
        // UnassignedReferenceException (NullReferenceException in a built player, where it is a
        // true null), and on a destroyed one MissingReferenceException. All mean no move, and
        // they also skip the scrolling and relinking below.
        try
        {
            try
            {
                // Directions are compared exactly, so only the four unit vectors select a
                // neighbour.
                if (dir == Vector2.up)
                {
                    newObj = cursor.parent.gameObject.GetComponent<ControllerCursorMove>().up.gameObject;
                }
                else if (dir == Vector2.down)
                {
                    newObj = cursor.parent.gameObject.GetComponent<ControllerCursorMove>().down.gameObject;
                }
                else if (dir == Vector2.right)
                {
                    newObj = cursor.parent.gameObject.GetComponent<ControllerCursorMove>().right.gameObject;
                }
                else if (dir == Vector2.left)
                {
                    newObj = cursor.parent.gameObject.GetComponent<ControllerCursorMove>().left.gameObject;
                }
            }
            catch (UnassignedReferenceException) { return null; }
            catch (System.NullReferenceException) { return null; }
        }
        catch (MissingReferenceException) { return null; }



        // The grid is searched at one, two or three levels above the selected element, and the
        // first match wins. Each branch finds the ScrollRect two levels above the grid.
        if (cursor.parent.parent.GetComponent<GridLayoutGroup>())
        {
            ScrollRect scroll = cursor.parent.parent.parent.parent.GetComponent<ScrollRect>();
            // Step size is one over the child count minus two; for example, 12 children give 0.1
            // per move.
            float change = 1f / (scroll.content.childCount - 2);
            if (dir == Vector2.up || dir == Vector2.down)
            {
                if (scroll.verticalScrollbar != null)
                {
                    // Moving up raises the vertical scrollbar value and moving down lowers it.
                    scroll.verticalScrollbar.value += dir == Vector2.up ? change : -change;
                    scroll.verticalScrollbar.onValueChanged.Invoke(scroll.verticalScrollbar.value);
                }
                else if (scroll.horizontalScrollbar != null)
                {
                    // Without a vertical scrollbar, down raises the horizontal value instead.
                    scroll.horizontalScrollbar.value += dir == Vector2.down ? change : -change;
                    scroll.horizontalScrollbar.onValueChanged.Invoke(scroll.horizontalScrollbar.value);
                }
            }

            // cursor.parent is still the element being left here, because MoveCursor runs after
            // this returns. Leaving the list and coming back from the linked neighbours therefore
            // lands on that element.
            if (FindObjectOfType<PlayMenu>())
            {
                PlayMenu playMenu = FindObjectOfType<PlayMenu>();
                playMenu.belowSongs.up = cursor.parent.GetComponent<RectTransform>();
                playMenu.aboveSongs.down = cursor.parent.GetComponent<RectTransform>();
            }
            if (FindObjectOfType<DirectoryList>())
            {
                DirectoryList directoryList = FindObjectOfType<DirectoryList>();
                directoryList.aboveList.down = cursor.parent.GetComponent<RectTransform>();
                directoryList.aboveList.left = cursor.parent.GetComponent<RectTransform>();
                directoryList.aboveList.right = cursor.parent.GetComponent<RectTransform>();
                directoryList.belowList.up = cursor.parent.GetComponent<RectTransform>();
                directoryList.rightList.up = cursor.parent.GetComponent<RectTransform>();
                directoryList.leftList.up = cursor.parent.GetComponent<RectTransform>();

            }
            if (FindObjectOfType<DirectoryMenu>())
            {
                DirectoryMenu directoryMenu = FindObjectOfType<DirectoryMenu>();
                // Every quick-access entry's left and right links point back to the list element.
                for (int i = 0; i < directoryMenu.quickAccess.Length; i++)
                {
                    directoryMenu.quickAccess[i].left = cursor.parent.GetComponent<RectTransform>();
                    directoryMenu.quickAccess[i].right = cursor.parent.GetComponent<RectTransform>();
                }
                directoryMenu.belowList.up = cursor.parent.GetComponent<RectTransform>();
                directoryMenu.aboveList.down = cursor.parent.GetComponent<RectTransform>();
            }
        }
        else if (cursor.parent.parent.parent.GetComponent<GridLayoutGroup>())
        {
            // Same scrolling and relinking as above, with the grid one level further up.
            ScrollRect scroll = cursor.parent.parent.parent.parent.parent.GetComponent<ScrollRect>();
            float change = 1f / (scroll.content.childCount - 2);
            if (dir == Vector2.up || dir == Vector2.down)
            {
                if (scroll.verticalScrollbar != null)
                {
                    scroll.verticalScrollbar.value += dir == Vector2.up ? change : -change;
                    scroll.verticalScrollbar.onValueChanged.Invoke(scroll.verticalScrollbar.value);
                }
                else if (scroll.horizontalScrollbar != null)
                {
                    scroll.horizontalScrollbar.value += dir == Vector2.down ? change : -change;
                    scroll.horizontalScrollbar.onValueChanged.Invoke(scroll.horizontalScrollbar.value);
                }
            }

            if (FindObjectOfType<PlayMenu>())
            {
                PlayMenu playMenu = FindObjectOfType<PlayMenu>();
                playMenu.belowSongs.up = cursor.parent.GetComponent<RectTransform>();
                playMenu.aboveSongs.down = cursor.parent.GetComponent<RectTransform>();
            }
            if (FindObjectOfType<DirectoryList>())
            {
                DirectoryList directoryList = FindObjectOfType<DirectoryList>();
                directoryList.aboveList.down = cursor.parent.GetComponent<RectTransform>();
                directoryList.aboveList.left = cursor.parent.GetComponent<RectTransform>();
                directoryList.aboveList.right = cursor.parent.GetComponent<RectTransform>();
                directoryList.belowList.up = cursor.parent.GetComponent<RectTransform>();
                directoryList.rightList.up = cursor.parent.GetComponent<RectTransform>();
                directoryList.leftList.up = cursor.parent.GetComponent<RectTransform>();

            }
            if (FindObjectOfType<DirectoryMenu>())
            {
                DirectoryMenu directoryMenu = FindObjectOfType<DirectoryMenu>();
                for (int i = 0; i < directoryMenu.quickAccess.Length; i++)
                {
                    directoryMenu.quickAccess[i].left = cursor.parent.GetComponent<RectTransform>();
                    directoryMenu.quickAccess[i].right = cursor.parent.GetComponent<RectTransform>();
                }
                directoryMenu.belowList.up = cursor.parent.GetComponent<RectTransform>();
                directoryMenu.aboveList.down = cursor.parent.GetComponent<RectTransform>();
            }
        }
        else if (cursor.parent.parent.parent.parent != null && cursor.parent.parent.parent.parent.GetComponent<GridLayoutGroup>())
        {
            // For the deepest grid, left and right pushes scroll instead of up and down.
            ScrollRect scroll = cursor.parent.parent.parent.parent.parent.parent.GetComponent<ScrollRect>();
            float change = 1f / (scroll.content.childCount - 2);
            if (dir == Vector2.left || dir == Vector2.right)
            {
                if (scroll.verticalScrollbar != null)
                {
                    // Left raises the vertical scrollbar, and right lowers it.
                    scroll.verticalScrollbar.value += dir == Vector2.left ? change : -change;
                    scroll.verticalScrollbar.onValueChanged.Invoke(scroll.verticalScrollbar.value);
                }
                else if (scroll.horizontalScrollbar != null)
                {
                    scroll.horizontalScrollbar.value += dir == Vector2.right ? change : -change;
                    scroll.horizontalScrollbar.onValueChanged.Invoke(scroll.horizontalScrollbar.value);
                }
            }

            if (FindObjectOfType<PlayMenu>())
            {
                PlayMenu playMenu = FindObjectOfType<PlayMenu>();
                // In a boss fight, the maps above are not relinked; instead each difficulty's down
                // link points at the element being left.
                if (!playMenu.bossFight)
                {
                    playMenu.belowMaps.up = cursor.parent.GetComponent<RectTransform>();
                    playMenu.aboveMaps.down = cursor.parent.GetComponent<RectTransform>();
                }
                else
                {
                    playMenu.belowMaps.up = cursor.parent.GetComponent<RectTransform>();
                    for (int i = 0; i < playMenu.difficulties.Length; i++)
                    {
                        playMenu.difficulties[i].GetComponent<ControllerCursorMove>().down = cursor.parent.GetComponent<RectTransform>();
                    }
                }
            }
            if (FindObjectOfType<DirectoryList>())
            {
                DirectoryList directoryList = FindObjectOfType<DirectoryList>();
                directoryList.aboveList.down = cursor.parent.GetComponent<RectTransform>();
                directoryList.aboveList.left = cursor.parent.GetComponent<RectTransform>();
                directoryList.aboveList.right = cursor.parent.GetComponent<RectTransform>();
                directoryList.belowList.up = cursor.parent.GetComponent<RectTransform>();
                directoryList.rightList.up = cursor.parent.GetComponent<RectTransform>();
                directoryList.leftList.up = cursor.parent.GetComponent<RectTransform>();

            }
            if (FindObjectOfType<DirectoryMenu>())
            {
                DirectoryMenu directoryMenu = FindObjectOfType<DirectoryMenu>();
                for (int i = 0; i < directoryMenu.quickAccess.Length; i++)
                {
                    directoryMenu.quickAccess[i].left = cursor.parent.GetComponent<RectTransform>();
                    directoryMenu.quickAccess[i].right = cursor.parent.GetComponent<RectTransform>();
                }
                directoryMenu.belowList.up = cursor.parent.GetComponent<RectTransform>();
                directoryMenu.aboveList.down = cursor.parent.GetComponent<RectTransform>();
            }
        }
        // Null when the direction matched none of the four, though scrolling and relinking above
        // still ran.
        return newObj;
    }

    /// <summary>
    /// Makes the given element the selection by parenting the cursor to it and fitting the cursor
    /// over it.
    /// </summary>
    public void MoveCursor(GameObject to)
    {
        // SetParent keeps the world transform by default, so local scale and position are reset
        // afterwards to sit exactly on the element.
        cursor.SetParent(to.transform);
        cursor.localScale = new Vector3(1, 1, 1);
        cursor.localPosition = Vector3.zero;
        // Copies sizeDelta, which equals the rect size when the element's anchors coincide; for
        // example, a 160×30 button gives a 160×30 cursor.
        cursor.GetComponent<RectTransform>().sizeDelta = to.GetComponent<RectTransform>().sizeDelta;
    }
}
