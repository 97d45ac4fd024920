/*
 * Builds the play menu: it lists song files found in the configured directories, creates buttons
 * for each map and boss, and links every button's ControllerCursorMove neighbours so a gamepad
 * cursor can move through the grid. OnEnable rebuilds the lists first, then restores the saved
 * difficulty, mode and practice choices from PlayerPrefs. Update runs every frame: it keeps the
 * custom sliders consistent, recomputes the score multiplier, saves the values and mirrors them
 * into InfoController, and refreshes the play button text. ChooseSongAndMap hands the final song,
 * map and mode to InfoController.HitPlay.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayMenu : MonoBehaviour {
    public GameObject songButton;
    public Transform songContentViewer;
    public Transform mapContentViewer;
    public Transform bossContentViewer;

    public MapPack[] maps;
    public BossPack[] bosses;

    public GameObject mapButton;
    public GameObject bossButton;
    public Toggle practice;

    //mode
    public int chosenMap = 0;
    [HideInInspector]
    public System.IO.FileInfo[] info;
    public int chosenSong = 0;
    /// <summary>
    /// Indexes the difficulties buttons: 0 to 3 are presets applied by ChangeDifficulty, and any
    /// other value (GoToCustom uses 4) means custom sliders.
    /// </summary>
    public int difficulty = 1;
    /// <summary>
    /// 0 is follow, 1 is dodge and 2 is fight, as mapped in ChooseSongAndMap; fight mode forbids
    /// the custom difficulty.
    /// </summary>
    public int mode;
    public bool bossFight;
    public int bossNumber;
    public int bossLevel;
    public ControllerCursorMove aboveSongs;
    public ControllerCursorMove leftSongs;
    public ControllerCursorMove rightSongs;
    public ControllerCursorMove belowSongs;
    public ControllerCursorMove aboveMaps;
    public ControllerCursorMove belowMaps;
    public ControllerCursorMove aboveBoss;
    public ControllerCursorMove closeButton;
    public ControllerCursorMove bossFightButton;
    public ControllerCursorMove backToRunButton;
    /// <summary>
    /// Their up target is pointed at bossFightButton in run view and at backToRunButton in boss
    /// view.
    /// </summary>
    public ControllerCursorMove[] changeUpToButton;
    /// <summary>
    /// Per-difficulty down targets chosen by SwitchMode; each of these two arrays needs at least as
    /// many entries as difficulties.
    /// </summary>
    public RectTransform[] difficultyDownCustom;
    public RectTransform[] difficultyDownFight;
    /// <summary>
    /// Down targets of the difficulty buttons saved by ReturnToBoss, so ReturnToRun can put them
    /// back.
    /// </summary>
    List<RectTransform> beforeBelow;

    [Header("Custom Game Options")]
    public GameObject runningOptions;
    public Text minDis;
    public Text maxDis;
    public Text customSpeed;
    public Text customMultiplier;
    public Text customLives;
    public Slider minDisSlider;
    public Slider maxDisSlider;
    public Slider customSpeedSlider;
    public Slider customLivesSlider;
    public Image customInactive;
    /// <summary>
    /// True when the difficulty is not one of the four presets; Update clears it during boss fights
    /// and fight mode.
    /// </summary>
    public bool custom;

    public Text currentSongName;
    public Button playButton;
    public Text playButtonText;
    public Button[] difficulties;
    public Button[] modes;

    //Resolve Fullscreen Error
    bool goToFullscreen;

    /// <summary>
    /// Live button objects, destroyed and rebuilt by LoadSongs, UpdateMaps and UpdateBosses.
    /// </summary>
    List<GameObject> buttons;
    List<GameObject> mapButtons;
    List<GameObject> bossButtons;

    /// <summary>
    /// The lists must exist before ChangeMap and ChooseBoss, since those only mark buttons that
    /// already exist; bosses needs at least one entry.
    /// </summary>
    private void OnEnable() {
        LoadSongs();
        UpdateMaps();
        UpdateBosses();
        ChangeMap(0);
        ChooseBoss(0, bosses[0].level);
        difficulty = PlayerPrefs.GetInt("difficulty", 1);
        // Saved slider values are restored only for custom difficulty. ChangeDifficulty has no
        // case for 4, so it leaves these restored values alone.
        if (difficulty == 4) {
            minDisSlider.value = (float)PlayerPrefs.GetInt("minDis", 8);
            maxDisSlider.value = (float)PlayerPrefs.GetInt("maxDis", 10);
            customSpeedSlider.value = (float)PlayerPrefs.GetInt("customSpeed", 10);
            customLivesSlider.value = (float)PlayerPrefs.GetInt("customLives", 5);
        }
        //Custom
        ChangeDifficulty(difficulty);

        //styles
        mode = PlayerPrefs.GetInt("mode", 0);
        SwitchMode(mode);
        if (mode == 2) { //if fight then no options since no regular songs aka fight is always custom
            runningOptions.SetActive(false);
        }
        // Practice is stored as 0 or 1.
        practice.isOn = PlayerPrefs.GetInt("practice", 0) == 0 ? false : true;
        InfoController.instance.goToPracticeMode = practice.isOn;
        // Disabling the current difficulty's button is how the menu shows which one is selected.
        for (int i = 0; i < difficulties.Length; i++) {
            if (i == difficulty) {
                difficulties[i].interactable = false;
            } else {
                difficulties[i].interactable = true;
            }
        }

        for (int i = 0; i < modes.Length; i++) {
            if (i == mode) {
                modes[i].interactable = false;
            } else {
                modes[i].interactable = true;
            }
        }

        // Both views need at least one button here, because element 0 is read without a check.
        if (!bossFight) {
            belowMaps.up = mapButtons[0].GetComponent<MapButtonHelper>().button.transform.GetComponent<RectTransform>();
        } else {
            belowMaps.up = bossButtons[0].GetComponent<BossButtonHelper>().button.transform.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Runs every frame, so slider edits show up in the labels, PlayerPrefs and InfoController
    /// right away.
    /// </summary>
    private void Update() {
        if (bossFight) {
            custom = false;
            customInactive.gameObject.SetActive(true);
        } else {
            customInactive.gameObject.SetActive(false);
        }

        //custom settings
        if (mode == 2) {
            // Fight mode forbids custom difficulty: clicking button 1 switches to that preset, and
            // the custom button is disabled.
            if (difficulty == 4) {
                difficulties[1].GetComponent<Button>().onClick.Invoke();
            }
            difficulties[4].GetComponent<Button>().interactable = false;
            customInactive.gameObject.SetActive(true);
            runningOptions.SetActive(false);
            custom = false;
            // Fixed multiplier per preset: 0 gives 0.5, 1 keeps the default of 1, 2 gives 2 and 3
            // gives 4.
            float m = 1;
            switch (difficulty) {
                case 0:
                    m = 0.5f;
                    break;
                case 2:
                    m = 2f;
                    break;
                case 3:
                    m = 4f;
                    break;
            }
            customMultiplier.text = "Multiplier: " + m.ToString("N2");
            InfoController.instance.customMultiplier = m;
        } else {
            //values
            runningOptions.SetActive(true);
            // Min is clamped to at most the current max first, and then max to at least min. As a
            // result the min slider can never pass the max slider.
            minDisSlider.value = Mathf.Clamp(minDisSlider.value, minDisSlider.minValue, maxDisSlider.value);
            maxDisSlider.value = Mathf.Clamp(maxDisSlider.value, minDisSlider.value, maxDisSlider.maxValue);
            minDis.text = "Min Obstacle Distance: " + minDisSlider.value;
            maxDis.text = "Max Obstacle Distance: " + maxDisSlider.value;
            customSpeed.text = "Move Speed: " + customSpeedSlider.value;
            customLives.text = "Lives: " + customLivesSlider.value;
            //save values
            PlayerPrefs.SetInt("minDis", Mathf.RoundToInt(minDisSlider.value));
            PlayerPrefs.SetInt("maxDis", Mathf.RoundToInt(maxDisSlider.value));
            PlayerPrefs.SetInt("customSpeed", Mathf.RoundToInt(customSpeedSlider.value));
            PlayerPrefs.SetInt("customLives", Mathf.RoundToInt(customLivesSlider.value));
            InfoController.instance.customMinDistance = Mathf.RoundToInt(minDisSlider.value);
            InfoController.instance.customMaxDistance = Mathf.RoundToInt(maxDisSlider.value);
            InfoController.instance.customSpeed = Mathf.RoundToInt(customSpeedSlider.value);
            InfoController.instance.customLives = Mathf.RoundToInt(customLivesSlider.value);
            //custom multiplier algorithm
            float x = Mathf.Pow(maxDisSlider.maxValue - minDisSlider.value + (customSpeedSlider.value / 2f), 2);
            float y = Mathf.Pow(maxDisSlider.maxValue - maxDisSlider.value + (customSpeedSlider.value / 2f), 2);

            // Continuing the example: m = (289 + 225) / 20 = 25.7.
            float m = (x + y) / (customSpeedSlider.value * 2);

            float p = 3.8f;
            // With speed 10, multiplying by 10^3.8 and dividing by 10^4.8 leaves m / 10, so 2.57
            // in the example. Faster speeds raise m steeply.
            m *= Mathf.Pow(customSpeedSlider.value, p);
            m /= Mathf.Pow(10, p + 1);
            // Each life below 5 adds 1 here, which is 0.5 after the halving below; the example
            // adds 0.
            m += 5 - customLivesSlider.value;
            // Rounds to the nearest half: 2.57 rounds to 3, and 3 / 2 gives 1.5. Mathf.RoundToInt
            // sends exact .5 values to the even integer.
            m = Mathf.RoundToInt(m) / 2f;

            // The two-decimal string round-trip and the rounding to tenths keep a multiple of 0.5
            // unchanged, so the example shows "Multiplier: 1.50".
            float z = float.Parse(m.ToString("N2"));
            z = Mathf.RoundToInt(z * 10f) / 10f;
            customMultiplier.text = "Multiplier: " + z.ToString("N2");
            InfoController.instance.customMultiplier = z;
        }
        // PlayerPrefs is written only when the toggle actually changes, not every frame.
        if (practice.isOn != InfoController.instance.goToPracticeMode) {
            InfoController.instance.goToPracticeMode = practice.isOn;
            PlayerPrefs.SetInt("practice", practice.isOn ? 1 : 0);
        }

        //text
        if (!empty) {
            // Builds text such as PLAY 'DODGE' ON 'MAPNAME'. In a boss fight the verb becomes
            // FIGHT and both the target and the map come from the chosen BossPack.
            string w = !bossFight ? "PLAY" : "FIGHT";
            string g = !bossFight ? "FOLLOW" : bosses[bossNumber].name;
            if (!bossFight) {
                switch (mode) {
                    case 1:
                        g = "DODGE";
                        break;
                    case 2:
                        g = "FIGHT";
                        break;
                    default:
                        g = "FOLLOW";
                        break;
                }
            }
            // A boss can be played only once the leaderboard rank reaches its neededRank.
            if (bossFight) playButton.interactable = bosses[bossNumber].neededRank > InfoController.instance.leaderboard.rank ? false : true;
            else playButton.interactable = true;
            currentSongName.text = buttons[chosenSong].GetComponent<SongButtonHelper>().button.name.text;
            string c = !bossFight ? mapButtons[chosenMap].GetComponent<MapButtonHelper>().button.name.text : bosses[bossNumber].mapName;
            // Map names are uppercased only for English, so that other languages keep their own
            // casing.
            if (LanguageController.instance.currentLanguage == LanguageController.Language.English) {
                c = c.ToUpper();
            }
            playButtonText.text = w + " '" + g + "' ON '" + c + "'";
        } else {
            currentSongName.text = "Please Import Music".ToUpper();
            playButtonText.text = "Please Import Music".ToUpper();
            playButton.interactable = false;
        }
        LanguageController.instance.UpdateLanguage();
    }

    /// <summary>
    /// Destroys the old map buttons and creates one button per MapPack. The button's mapNumber is
    /// its index into maps.
    /// </summary>
    private void UpdateMaps() {
        if (mapButtons != null) {
            for (int i = 0; i < mapButtons.Count; i++) {
                Destroy(mapButtons[i]);
            }
        }
        mapButtons = new List<GameObject>();

        for (int i = 0; i < maps.Length; i++) {
            GameObject o = Instantiate(mapButton, mapContentViewer.position, Quaternion.identity);
            mapButtons.Add(o);
            o.transform.SetParent(mapContentViewer);
            // Resets the scale, which SetParent does not do by itself.
            o.transform.localScale = new Vector3(1, 1, 1);

            MapButton b = o.GetComponent<MapButtonHelper>().button;
            b.name.text = maps[i].name;
            b.image.sprite = maps[i].image;
            b.menu = this;
            b.mapNumber = i;

            // The first button is the entry point from the controls above and below the map row.
            if (i == 0) {
                b.GetComponent<ControllerCursorMove>().up = aboveMaps.GetComponent<RectTransform>();
                aboveMaps.down = b.GetComponent<RectTransform>();
                belowMaps.up = b.GetComponent<RectTransform>();
            }
        }

        // The ScrollRect sits two levels above the content transform; the row is scrolled back to
        // its left end.
        ScrollRect s = mapContentViewer.parent.parent.GetComponent<ScrollRect>();
        s.horizontalNormalizedPosition = 0;

        Canvas.ForceUpdateCanvases();
        // Links a horizontal chain: each button points to its neighbours, the two ends have no
        // link outward, and every button goes up to aboveMaps and down to belowMaps.
        for (int i = 0; i < mapButtons.Count; i++) {
            MapButton b = mapButtons[i].GetComponent<MapButtonHelper>().button;
            if (i < mapButtons.Count - 1) {
                b.GetComponent<ControllerCursorMove>().right = mapButtons[i + 1].GetComponent<MapButtonHelper>().button.GetComponent<RectTransform>();
            }
            if (i > 0) {
                b.GetComponent<ControllerCursorMove>().left = mapButtons[i - 1].GetComponent<MapButtonHelper>().button.GetComponent<RectTransform>();
            }
            b.GetComponent<ControllerCursorMove>().up = aboveMaps.GetComponent<RectTransform>();
            b.GetComponent<ControllerCursorMove>().down = belowMaps.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Builds the boss row the same way as UpdateMaps, and also shows a lock overlay on bosses
    /// above the player's rank.
    /// </summary>
    private void UpdateBosses() {
        if (bossButtons != null) {
            for (int i = 0; i < bossButtons.Count; i++) {
                Destroy(bossButtons[i]);
            }
        }
        bossButtons = new List<GameObject>();

        for (int i = 0; i < bosses.Length; i++) {
            GameObject o = Instantiate(bossButton, bossContentViewer.position, Quaternion.identity);
            bossButtons.Add(o);
            o.transform.SetParent(bossContentViewer);
            o.transform.localScale = new Vector3(1, 1, 1);

            BossButton b = o.GetComponent<BossButtonHelper>().button;
            b.name.text = bosses[i].name;
            b.image.sprite = bosses[i].image;
            b.number = i;
            b.menu = this;
            b.level = bosses[i].level;
            b.neededRank = bosses[i].neededRank;
            // A boss is locked while the player's rank is below its neededRank; the label tells
            // the player which rank unlocks it.
            if (InfoController.instance.leaderboard.rank < b.neededRank) {
                b.locked.gameObject.SetActive(true);
                b.tillrank.text = "UNLOCKED AT RANK " + b.neededRank;
            } else {
                b.locked.gameObject.SetActive(false);
            }
            if (i == 0) {
                b.GetComponent<ControllerCursorMove>().up = difficulties[0].GetComponent<RectTransform>();
            }
        }

        ScrollRect s = bossContentViewer.parent.parent.GetComponent<ScrollRect>();
        s.horizontalNormalizedPosition = 0;

        Canvas.ForceUpdateCanvases();
        // Every boss button goes up to aboveBoss and down to belowMaps, and left/right chain to
        // its neighbours.
        for (int i = 0; i < bossButtons.Count; i++) {
            BossButton b = bossButtons[i].GetComponent<BossButtonHelper>().button;
            if (i < bossButtons.Count - 1) {
                b.GetComponent<ControllerCursorMove>().right = bossButtons[i + 1].GetComponent<BossButtonHelper>().button.GetComponent<RectTransform>();
            }
            if (i > 0) {
                b.GetComponent<ControllerCursorMove>().left = bossButtons[i - 1].GetComponent<BossButtonHelper>().button.GetComponent<RectTransform>();
            }
            b.GetComponent<ControllerCursorMove>().up = aboveBoss.GetComponent<RectTransform>();
            b.GetComponent<ControllerCursorMove>().down = belowMaps.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Leaves the boss view. It swaps the navigation targets back to the run-mode buttons and
    /// restores the saved difficulty down links.
    /// </summary>
    public void ReturnToRun() {
        bossFight = false;
        closeButton.left = bossFightButton.transform.GetComponent<RectTransform>();
        // The down links are restored only when the saved list has one entry per difficulty
        // button.
        if (beforeBelow.Count == difficulties.Length) {
            for (int i = 0; i < difficulties.Length; i++) {
                difficulties[i].GetComponent<ControllerCursorMove>().down = beforeBelow[i];
            }
        }
        for (int i = 0; i < changeUpToButton.Length; i++) {
            changeUpToButton[i].up = bossFightButton.transform.GetComponent<RectTransform>();
        }
        if (mode == 2) {
            difficulties[4].GetComponent<Button>().interactable = false;
        }
        SFXController.instance.PlayButtonSFX();
    }

    /// <summary>
    /// Enters the boss view. It saves the difficulty buttons' down targets before sending all of
    /// them to the first boss button.
    /// </summary>
    public void ReturnToBoss() {
        bossFight = true;
        closeButton.left = backToRunButton.transform.GetComponent<RectTransform>();
        beforeBelow = new List<RectTransform>();
        for (int i = 0; i < difficulties.Length; i++) {
            beforeBelow.Add(difficulties[i].GetComponent<ControllerCursorMove>().down);
        }
        for (int i = 0; i < changeUpToButton.Length; i++) {
            changeUpToButton[i].up = backToRunButton.transform.GetComponent<RectTransform>();
        }
        for (int i = 0; i < difficulties.Length; i++) {
            difficulties[i].GetComponent<ControllerCursorMove>().down = bossButtons[0].GetComponent<BossButtonHelper>().button.transform.GetComponent<RectTransform>();
        }
        // Boss fights cannot use custom difficulty, so clicking button 1 switches to that preset.
        if (difficulty == 4) {
            difficulties[1].GetComponent<Button>().onClick.Invoke();
        }
        SFXController.instance.PlayButtonSFX();
    }

    /// <summary>
    /// Rescans every directory in InfoController.directories and rebuilds the song buttons. Each
    /// extension is counted per directory in a first pass and collected in a second pass.
    /// </summary>
    public void LoadSongs() {
        empty = false;
        if (buttons != null) {
            for (int i = 0; i < buttons.Count; i++) {
                Destroy(buttons[i]);
            }
        }
        buttons = new List<GameObject>();

        // Makes sure a Songs folder exists under Application.dataPath; OpenSongLocation opens this
        // folder.
        if (!Directory.Exists(Application.dataPath + "/Songs/")) {
            Directory.CreateDirectory(Application.dataPath + "/Songs/");
        }
        int numMP3 = 0;
        int numOGG = 0;
        int numWAV = 0;
        List<int> numMP3_dir = new List<int>();
        List<int> numOGG_dir = new List<int>();
        List<int> numWAV_dir = new List<int>();
        for (int i = 0; i < InfoController.instance.directories.Count; i++) {
            var songDir = new DirectoryInfo(InfoController.instance.directories[i]);
            numMP3 += songDir.GetFiles("*.mp3").Length;
            numOGG += songDir.GetFiles("*.ogg").Length;
            numWAV += songDir.GetFiles("*.wav").Length;
            numMP3_dir.Add(songDir.GetFiles("*.mp3").Length);
            numOGG_dir.Add(songDir.GetFiles("*.ogg").Length);
            numWAV_dir.Add(songDir.GetFiles("*.wav").Length);
        }
        // With no files, the empty flag makes Update show the import message and disable play. The
        // return also skips ChangeSong.
        if (numMP3 + numOGG + numWAV == 0) { empty = true; return; }
        // Copies each directory's files in directory order into one array per extension, using the
        // per-directory counts from the first pass.
        FileInfo[] songsMP3 = new FileInfo[numMP3];
        if(numMP3>0){
            int counter = 0;
            for(int j = 0; j < numMP3_dir.Count; j++){
                DirectoryInfo tSongDir = new DirectoryInfo(InfoController.instance.directories[j]);
                for (int k = 0; k < numMP3_dir[j]; k++){
                    songsMP3[counter] = tSongDir.GetFiles("*.mp3")[k];
                    counter++;
                }
            }
        }
        FileInfo[] songsWAV = new FileInfo[numWAV];
        if(numWAV>0){
            int counter = 0;
            for(int j = 0; j < numWAV_dir.Count; j++){
                DirectoryInfo tSongDir = new DirectoryInfo(InfoController.instance.directories[j]);
                for (int k = 0; k < numWAV_dir[j]; k++){
                    songsWAV[counter] = tSongDir.GetFiles("*.wav")[k];
                    counter++;
                }
            }
        }
        FileInfo[] songsOGG = new FileInfo[numOGG];
        if(numOGG>0){
            int counter = 0;
            for(int j = 0; j < numOGG_dir.Count; j++){
                DirectoryInfo tSongDir = new DirectoryInfo(InfoController.instance.directories[j]);
                for (int k = 0; k < numOGG_dir[j]; k++){
                    songsOGG[counter] = tSongDir.GetFiles("*.ogg")[k];
                    counter++;
                }
            }
        }
        // Concatenates in MP3, OGG, WAV order. For example, 2 MP3s, 1 OGG and 3 WAVs give indices
        // 0-1 MP3, 2 OGG and 3-5 WAV.
        info = new FileInfo[numMP3 + numOGG + numWAV];
        for (int i = 0; i < info.Length; i++) {
            if (i < numMP3) {
                info[i] = songsMP3[i];
            }
            else if (i < numMP3 + numOGG) {
                info[i] = songsOGG[i - numMP3];
            }
            else {
                info[i] = songsWAV[i - numMP3 - numOGG];
            }
        }
        for (int i = 0; i < info.Length; i++) {
            GameObject o = Instantiate(songButton, songContentViewer.position, Quaternion.identity);
            buttons.Add(o);
            o.transform.SetParent(songContentViewer);
            o.transform.localScale = new Vector3(1, 1, 1);

            // Keeps characters up to index Length - 5, which drops the last four. For "song.mp3"
            // (8 characters) this keeps indices 0-3, giving "song".
            string s = string.Empty;
            for (int j = 0; j < info[i].Name.Length; j++) {
                if (j > info[i].Name.Length - 5) {
                    break;
                }
                else {
                    s += info[i].Name[j];
                }
            }

            SongButton b = o.GetComponent<SongButtonHelper>().button;
            b.name.text = s;
            b.songNumber = i;
            b.menu = this;

            if (i == 0) {
                b.GetComponent<ControllerCursorMove>().up = aboveSongs.GetComponent<RectTransform>();
                aboveSongs.down = b.GetComponent<RectTransform>();
                belowSongs.up = b.GetComponent<RectTransform>();
            }
        }

        ScrollRect scroll = songContentViewer.parent.parent.GetComponent<ScrollRect>();
        scroll.horizontalNormalizedPosition = 0;

        Canvas.ForceUpdateCanvases();
        // Links a vertical chain. The last button goes down to belowSongs, and every button shares
        // the same left and right targets.
        for (int i = 0; i < buttons.Count; i++) {
            SongButton b = buttons[i].GetComponent<SongButtonHelper>().button;
            if (i < buttons.Count - 1) {
                b.GetComponent<ControllerCursorMove>().down = buttons[i + 1].GetComponent<SongButtonHelper>().button.GetComponent<RectTransform>();
            }
            else {
                b.GetComponent<ControllerCursorMove>().down = belowSongs.GetComponent<RectTransform>();
            }
            if (i > 0) {
                b.GetComponent<ControllerCursorMove>().up = buttons[i - 1].GetComponent<SongButtonHelper>().button.GetComponent<RectTransform>();
            }
            b.GetComponent<ControllerCursorMove>().right = rightSongs.GetComponent<RectTransform>();
            b.GetComponent<ControllerCursorMove>().left = leftSongs.GetComponent<RectTransform>();
        }

        // Reports the song count as a Steam stat, but only when Steam is initialized.
        if (SteamManager.Initialized) {
            Steamworks.SteamUserStats.SetStat("SNGCNT", info.Length);
            Steamworks.SteamUserStats.StoreStats();
            InfoController.instance.UpdateStats();
        }

        // Selects the first song; this is reached only when at least one file exists.
        ChangeSong(0);
    }

    /// <summary>
    /// Leaves fullscreen so the opened folder window is visible. goToFullscreen tells
    /// OnApplicationPause to restore fullscreen on return.
    /// </summary>
    public void OpenSongLocation() {
        SFXController.instance.PlayButtonSFX();
        if (Screen.fullScreen) {
            Screen.fullScreen = false;
            goToFullscreen = true;
        } else {
            goToFullscreen = false;
        }
        string path = Application.dataPath + "/Songs/";
        path = path.Replace(@"/", @"\");   // explorer doesn't like front slashes
        Application.OpenURL(path);
    }

    /// <summary>
    /// Saves the mode and picks each difficulty button's down target for that mode.
    /// </summary>
    public void SwitchMode(int to) {
        //set mode
        mode = to;
        PlayerPrefs.SetInt("mode", mode);

        //set custom
        for (int i = 0; i < difficulties.Length; i++) {
            difficulties[i].GetComponent<ControllerCursorMove>().down = mode == 2 ? difficultyDownFight[i] : difficultyDownCustom[i];
        }
        // Outside fight mode, this re-clicks the current difficulty button so the selection is
        // applied again.
        if (mode == 2) {
            difficulties[4].GetComponent<Button>().interactable = false;
        } else {
            difficulties[difficulty].onClick.Invoke();
        }
        SFXController.instance.PlayButtonSFX();
    }

    /// <summary>
    /// Marks the chosen song by making its button non-interactable, and every other song button
    /// interactable.
    /// </summary>
    public void ChangeSong(int newSong) {
        chosenSong = newSong;
        //interactable
        if (buttons != null) {
            for (int i = 0; i < buttons.Count; i++) {
                if (chosenSong == i) {
                    buttons[i].GetComponent<SongButtonHelper>().button.GetComponent<Button>().interactable = false;
                }
                else {
                    buttons[i].GetComponent<SongButtonHelper>().button.GetComponent<Button>().interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Same marking as ChangeSong, applied to the map buttons.
    /// </summary>
    public void ChangeMap(int newMap) {
        chosenMap = newMap;
        //interactable
        if (mapButtons != null) {
            for (int i = 0; i < mapButtons.Count; i++) {
                if (chosenMap == i) {
                    mapButtons[i].GetComponent<MapButtonHelper>().button.GetComponent<Button>().interactable = false;
                }
                else {
                    mapButtons[i].GetComponent<MapButtonHelper>().button.GetComponent<Button>().interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Same marking for the boss buttons; lvl is the scene later loaded by ChooseSongAndMap.
    /// </summary>
    public void ChooseBoss(int newBoss, int lvl) {
        bossNumber = newBoss;
        bossLevel = lvl;
        //interactable
        if (bossButtons != null) {
            for (int i = 0; i < bossButtons.Count; i++) {
                if (bossNumber == i) {
                    bossButtons[i].GetComponent<BossButtonHelper>().button.GetComponent<Button>().interactable = false;
                }
                else {
                    bossButtons[i].GetComponent<BossButtonHelper>().button.GetComponent<Button>().interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Writes the selections into InfoController and starts the game. Modes outside 0-2 leave the
    /// current game mode unchanged.
    /// </summary>
    public void ChooseSongAndMap() {
        switch (mode) {
        case 0:
            InfoController.instance.currentGamemode = InfoController.GameMode.follow;
            break;
        case 1:
            InfoController.instance.currentGamemode = InfoController.GameMode.dodge;
            break;
        case 2:
            InfoController.instance.currentGamemode = InfoController.GameMode.fight;
            break;
        default:
            break;
        }

        // Moves the controller cursor under KeyController's transform.
        KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);

        //choose song
        InfoController.instance.difficulty = difficulty;
        // Requires at least one song; Update disables the play button when the list is empty.
        InfoController.instance.path = info[chosenSong].FullName;

        //choose map
        if (!bossFight) {
            // A normal run loads the map pack's scene; a boss fight loads the level passed to
            // ChooseBoss.
            InfoController.instance.loadMapLevel = maps[chosenMap].sceneNumber;
        } else {
            InfoController.instance.loadMapLevel = bossLevel;
        }
        InfoController.instance.goToPracticeMode = practice.isOn;
        //hit play
        InfoController.instance.HitPlay();
    }

    /// <summary>
    /// Values 0-3 overwrite the four sliders with preset values and clear custom. Any other value
    /// leaves the sliders unchanged and sets custom.
    /// </summary>
    public void ChangeDifficulty(int d) {
        difficulty = d;
        bool c = true;
        switch (difficulty) {
            case 0:
                minDisSlider.value = 10;
                maxDisSlider.value = 12;
                customSpeedSlider.value = 10;
                customLivesSlider.value = 5;
                c = false;
                break;
            case 1:
                minDisSlider.value = 8;
                maxDisSlider.value = 10;
                customSpeedSlider.value = 10;
                customLivesSlider.value = 5;
                c = false;
                break;
            case 2:
                minDisSlider.value = 8;
                maxDisSlider.value = 10;
                customSpeedSlider.value = 12;
                customLivesSlider.value = 3;
                c = false;
                break;
            case 3:
                minDisSlider.value = 8;
                maxDisSlider.value = 12;
                customSpeedSlider.value = 16;
                customLivesSlider.value = 1;
                c = false;
                break;
        }
        difficulty = d;
        custom = c;

        // Saved on every call, including the call made from OnEnable.
        PlayerPrefs.SetInt("difficulty", difficulty);
        SFXController.instance.PlayButtonSFX();
    }

    bool isPaused;
    bool empty;
    /// <summary>
    /// Fires on every change of pause state. It rescans the songs so files added while the game was
    /// in the background appear. On resume it restores fullscreen if OpenSongLocation left it.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (isPaused != pauseStatus) {
            LoadSongs();
            isPaused = pauseStatus;
            if (!isPaused) {
                if (goToFullscreen) {
                    Screen.fullScreen = true;
                }
            }
        }
    }

    /// <summary>
    /// Selects custom difficulty (4) and makes only its button non-interactable.
    /// </summary>
    public void GoToCustom() {
        ChangeDifficulty(4);
        for (int i = 0; i < difficulties.Length; i++) {
            if (i == difficulty) {
                difficulties[i].interactable = false;
            } else {
                difficulties[i].interactable = true;
            }
        }
    }
}

/// <summary>
/// Inspector data for one map; sceneNumber becomes InfoController.loadMapLevel.
/// </summary>
[System.Serializable]
public class MapPack {
    public Sprite image;
    public string name;
    public int sceneNumber;
}

/// <summary>
/// Inspector data for one boss: level is the scene it loads, neededRank gates access, and mapName
/// is shown on the play button.
/// </summary>
[System.Serializable]
public class BossPack {
    public Sprite image;
    public string name;
    public string mapName;
    public int level;
    public int neededRank;
}
