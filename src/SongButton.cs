using UnityEngine;
using UnityEngine.UI;

public class SongButton : MonoBehaviour
{
    public new Text name;
    public int songNumber;
    public PlayMenu menu;

    //Call in onClick of the button
    public void Click()
    {
        menu.ChangeSong(songNumber);
        SFXController.instance.PlayButtonSFX();
    }
}
