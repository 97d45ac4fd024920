/*
 * Drives the main menu screens: Start picks the opening panel from flags on InfoController,
 * clearing each flag once used, and Update handles the cursor, music volume and navigation with
 * Escape or any key. SwitchMenus activates one panel, hides another and refreshes the language
 * text.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public GameObject startingUI, mainMenu, buttons, playMenu;
    public AudioSource menuMusic;

    private void Start()
    {
        if (InfoController.instance.justLoaded)
        {
            SwitchMenus(ref startingUI, ref mainMenu);
            InfoController.instance.justLoaded = false;
        }
        else
        {
            SwitchMenus(ref mainMenu, ref startingUI);
            if (InfoController.instance.goToPlay)
            {
                SwitchMenus(ref playMenu, ref buttons);
                InfoController.instance.goToPlay = false;
            }
        }
        LanguageController.instance.UpdateLanguage();
    }

    private void Update()
    {
        // Set every frame, so any cursor lock set elsewhere is undone while the menu runs.
        Cursor.lockState = CursorLockMode.None;
        // Scales the stored music volume by 1/16, so a setting of 16 gives full volume 1.0.
        menuMusic.volume = InfoController.instance.musicVolume * 0.0625f;

        if (startingUI.activeSelf)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Quit();
            }
            else if (Input.anyKeyDown)
            {
                SwitchMenus(ref mainMenu, ref startingUI);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SwitchMenus(ref startingUI, ref mainMenu);
            }
        }
    }

    public static void SwitchMenus(ref GameObject menuTo, ref GameObject menuFrom)
    {
        menuTo.SetActive(true);
        menuFrom.SetActive(false);
        LanguageController.instance.UpdateLanguage();
    }

    public void Quit()
    {
        Application.Quit();
    }
}
