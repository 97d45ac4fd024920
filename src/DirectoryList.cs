/*
 * Rebuilds one button per entry of InfoController's folder list whenever it is enabled or
 * refreshed. A button's click removes its folder from that list, saves the prefs and rebuilds the
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chosen song folders, one button each; a click removes that folder.
/// </summary>
public class DirectoryList : MonoBehaviour
{
    public ControllerCursorMove aboveList;
    public ControllerCursorMove belowList;
    public ControllerCursorMove leftList;
    public ControllerCursorMove rightList;

    public Transform content;
    public GameObject directoryButton;

    List<GameObject> entries = new List<GameObject>();

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        // The controller cursor is moved back under KeyController and hidden first, so destroying
        // a button it sits on does not destroy it too.
        KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
        KeyController.instance.controllerCursor.gameObject.SetActive(false);
        for (int i = 0; i < entries.Count; i++)
        {
            Destroy(entries[i]);
        }
        entries = new List<GameObject>();

        List<string> directories = InfoController.instance.directories;
        for (int i = 0; i < directories.Count; i++)
        {
            // Declared inside the loop, so each click listener keeps its own folder.
            string dir = directories[i];
            GameObject o = Instantiate(directoryButton, content);
            o.GetComponentInChildren<Text>().text = dir;
            o.GetComponent<Button>().onClick.AddListener(() => Remove(dir));
            entries.Add(o);
        }

        ControllerCursorMove.LinkList(entries, aboveList, belowList, leftList, rightList);
    }

    public void Remove(string dir)
    {
        InfoController.instance.directories.Remove(dir);
        InfoController.instance.UpdatePrefValues();
        Refresh();
        SFXController.instance.PlayButtonSFX();
    }
}
