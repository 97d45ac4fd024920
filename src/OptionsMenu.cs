using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
    //All UI elements the options menu has
    //Dropdowns
    public Dropdown resolutions, qualities, languages;

    //Toggles
    public Toggle fullscreen, safemode, invertMouse, showHand;

    //Sliders
    public Slider music, sound, sensitivity;

    //Apply changes
    public Button apply;

    //Resolution thing
    List<Resolution> resolutionList;
    /// <summary>
    /// Rebuilds the resolution list each time the menu opens. In the editor the list stays null,
    /// and both UpdateResolutions and ApplyChanges skip resolutions there.
    /// </summary>
    void OnEnable()
    {
        float aspect = (float)Screen.currentResolution.width / Screen.currentResolution.height;
        //Resolution stuff
        if (!Application.isEditor)
        {
            resolutionList = new List<Resolution>();
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                bool add = true;
                //If the resolution aspect is not the same as the user's resolution (which means really big or really small), we won't add it
                if ((float)Screen.resolutions[i].width / Screen.resolutions[i].height != aspect)
                {
                    add = false;
                }
                //If it's a repeat, we won't add it
                int j = 0;
                // Screen.resolutions lists each size once per refresh rate. Only the first entry
                // of each width and height is kept.
                while (j < resolutionList.Count)
                {
                    if (resolutionList[j].width == Screen.resolutions[i].width)
                    {
                        if (resolutionList[j].height == Screen.resolutions[i].height)
                        {
                            add = false;
                        }
                    }
                    j++;
                }
                if (add)
                {
                    resolutionList.Add(Screen.resolutions[i]);
                }
            }
        }

        //Language number updated, also update dropdown value
        LanguageController.instance.UpdateNumber();
        // Read after UpdateNumber so the dropdown shows the refreshed language number.
        languages.value = LanguageController.instance.languageNum;

        //"Force" contents to fit since it looks prettier
        Canvas.ForceUpdateCanvases();
        // Runs last because UpdateResolutions fills the dropdown from the list built above.
        UpdateUI();
    }
    void Update()
    {
        //If music lower than 0.125f Slider will not take input until it's reset, so this is called every frame
        music.value = Mathf.Clamp(music.value, 0.125f, 1f);

        LanguageController.instance.UpdateLanguage();
    }

    //Call in onClick of "Appliy Changes"
    public void ApplyChanges()
    {
        // Takes the cursor out of the menu hierarchy before settings are applied and the scene may
        // be reloaded.
        KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
        //QUALITIES
        QualitySettings.SetQualityLevel(qualities.value);

        //INFO FROM OPTIONS TO INFO CONTROLLER
        InfoController.instance.safemode = safemode.isOn;
        InfoController.instance.invertMouse = invertMouse.isOn;
        InfoController.instance.showHand = showHand.isOn;
        InfoController.instance.musicVolume = music.value;
        InfoController.instance.soundVolume = sound.value;
        InfoController.instance.mouseSensitivity = sensitivity.value;



        //LANGUAGE - Can't do anything before everything gets it's new language
        if (languages.value != LanguageController.instance.languageNum)
        {
            // SceneManager.LoadScene completes on a later frame, so the resolution change and
            // UpdatePrefValues below still run.
            PlayerPrefs.SetInt("languageNum", languages.value);
            LanguageController.instance.languageNum = languages.value;
            LanguageController.instance.UpdateNumber();
            InfoController.instance.goToPlay = true;
 
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        }

        else
        {
            apply.GetComponent<MenuButton>().PressedButton();
        }

        //Do resolution change
        if (!Application.isEditor)
        {
            // Dropdown entries were added in resolutionList order, so the dropdown value indexes
            // the list directly.
            Resolution resolution = resolutionList[resolutions.value];
            Screen.SetResolution(resolution.width, resolution.height, fullscreen.isOn);
        }

        InfoController.instance.UpdatePrefValues();
    }
    /// <summary>
    /// Updates the UI after changes, and after opening menu
    /// </summary>
    void UpdateUI()
    {
        UpdateQuality();
        if (!Application.isEditor)
        {
            UpdateResolutions();
        }
        // Shows the current screen state, not a saved preference.
        fullscreen.isOn = Screen.fullScreen;
        //All changable values become what the player has set
        safemode.isOn = InfoController.instance.safemode;
        showHand.isOn = InfoController.instance.showHand;
        music.value = InfoController.instance.musicVolume;
        sound.value = InfoController.instance.soundVolume;
        sensitivity.value = InfoController.instance.mouseSensitivity;
        invertMouse.isOn = InfoController.instance.invertMouse;
    }
    void UpdateResolutions()
    {
        if (resolutionList != null)
        {
            // Falls back to the last entry when the current screen size is not in the list.
            int currentResolution = resolutionList.Count - 1;

            //Fills the dropdown with the listed resolutions and selects the one currently in use
            resolutions.ClearOptions();

            List<Dropdown.OptionData> args = new List<Dropdown.OptionData>();

            for (int i = 0; i < resolutionList.Count; i++)
            {
                Dropdown.OptionData opt = new Dropdown.OptionData();

                opt.text = (resolutionList[i].width + " x " + resolutionList[i].height);

                if (resolutionList[i].width == Screen.width)
                {
                    if (resolutionList[i].height == Screen.height)
                    {
                        currentResolution = i;
                    }
                }
                args.Add(opt);
            }
            resolutions.AddOptions(args);
            resolutions.value = currentResolution;
        }

    }
    void UpdateQuality()
    {
        int currentQuality = 0;
        qualities.ClearOptions();
        //Now we run through all quality settings and add them as options
        List<Dropdown.OptionData> temp = new List<Dropdown.OptionData>();

        for (int i = 0; i < QualitySettings.names.Length; i++)
        {
            // Quality levels are matched by name. If names repeat, the last match is selected.
            if (QualitySettings.names[i] == QualitySettings.names[QualitySettings.GetQualityLevel()])
            {
                currentQuality = i;
            }
            Dropdown.OptionData temp2 = new Dropdown.OptionData();
            temp2.text = QualitySettings.names[i];
            temp.Add(temp2);
        }
        qualities.AddOptions(temp);
        qualities.value = (currentQuality);

    }
}
