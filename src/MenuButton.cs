/*
 * On press, shows the to panel, hides from and plays button SFX.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour
{
    public GameObject from, to;
	public void PressedButton()
    {
        Menu.SwitchMenus(ref to, ref from);
        SFXController.instance.PlayButtonSFX();
    }
}
