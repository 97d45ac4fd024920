/*
 * Map choice button: a click passes mapNumber to the play menu and plays the button sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapButton : MonoBehaviour
{
    public new Text name;
    public Image image;
    public int mapNumber;
    public PlayMenu menu;

    //Call in onClick of the button
    public void Click()
    {
        menu.ChangeMap(mapNumber);
        SFXController.instance.PlayButtonSFX();
    }
}
