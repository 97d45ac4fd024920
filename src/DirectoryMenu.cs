using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Browses the folders of this computer from a few quick-access places and adds the shown folder
/// to the song folders.
/// </summary>
public class DirectoryMenu : MonoBehaviour
{
    // The quick-access buttons, in the order of the places they open.
    public ControllerCursorMove[] quickAccess;
    public ControllerCursorMove aboveList;
    public ControllerCursorMove belowList;

    public Text currentPath;
    public Transform content;
    public GameObject folderButton;
    public DirectoryList directoryList;

    string current;
    List<GameObject> folders = new List<GameObject>();

    void OnEnable()
    {
        OpenQuickAccess(0);
    }

    /// <summary>
    /// The places are the game's Songs folder, the home folder and the music folder.
    /// </summary>
    public void OpenQuickAccess(int place)
    {
        string[] places = {
            Application.dataPath + "/Songs/",
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile),
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic)
        };
        Open(places[place]);
    }

    /// <summary>
    /// Shows the folder: its path, then one button for each folder in it.
    /// </summary>
    public void Open(string folder)
    {
        if (!Directory.Exists(folder))
        {
            return;
        }
        current = folder;
        currentPath.text = folder;
        // The controller's cursor may sit on a button that goes; hidden, it comes back on the
        // panel's start control.
        KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
        KeyController.instance.controllerCursor.gameObject.SetActive(false);
        for (int i = 0; i < folders.Count; i++)
        {
            Destroy(folders[i]);
        }
        folders = new List<GameObject>();

        string[] subFolders = Directory.GetDirectories(folder);
        System.Array.Sort(subFolders);
        for (int i = 0; i < subFolders.Length; i++)
        {
            string sub = subFolders[i];
            GameObject o = Instantiate(folderButton, content);
            o.GetComponentInChildren<Text>().text = Path.GetFileName(sub);
            o.GetComponent<Button>().onClick.AddListener(() => Open(sub));
            folders.Add(o);
        }

        // The folders are linked top to bottom, between the controls above and below the list;
        // sideways they lead to the first quick-access place.
        ControllerCursorMove.LinkList(folders, aboveList, belowList, quickAccess[0], quickAccess[0]);
    }

    //Call in onClick of the up button
    public void Up()
    {
        DirectoryInfo parent = new DirectoryInfo(current).Parent;
        if (parent != null)
        {
            Open(parent.FullName);
        }
        SFXController.instance.PlayButtonSFX();
    }

    //Call in onClick of the add button
    public void AddCurrent()
    {
        // One folder is one entry, with or without the separator at its end.
        string full = Path.GetFullPath(current).TrimEnd('/', '\\');
        if (!InfoController.instance.directories.Exists(d => Path.GetFullPath(d).TrimEnd('/', '\\') == full))
        {
            InfoController.instance.directories.Add(current);
            InfoController.instance.UpdatePrefValues();
        }
        if (directoryList)
        {
            directoryList.Refresh();
        }
        SFXController.instance.PlayButtonSFX();
    }
}
