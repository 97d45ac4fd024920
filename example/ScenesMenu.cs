// The menu (scene 1): the title, the main menu with the Steam profile and its buttons, the play
// menu (songs, maps, bosses, mode, difficulty and custom options), the options and the song
// folders, each panel with its controller input.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildMenu()
        {
            var menu = Build.Add<Menu>("Menu");
            menu.menuMusic = menu.gameObject.AddComponent<AudioSource>();
            // A two-second blank clip that loops stands in for the menu music.
            menu.menuMusic.clip = Build.Blank("menu music", 2f);
            menu.menuMusic.loop = true;

            var canvas = Canvas();
            var title = Build.UI("Title", canvas.transform);
            Build.Image("Logo", title.transform);
            Build.Text("PressAnyKey", title.transform, "PRESS ANY KEY");

            var main = Build.UI("MainMenu", canvas.transform);
            var profile = Build.UI("Profile", main.transform).AddComponent<SteamController>();
            profile.displayName = Build.Text("PlayerName", profile.transform, "");
            profile.displayRank = Build.Text("PlayerRank", profile.transform, "");
            profile.displayAvatar = Build.Image("Avatar", profile.transform);

            // A panel's controller input comes before those of the panels it opens, so the Back
            // that closes one of them is not taken again by it in the same frame.
            var buttons = Build.UI("Buttons", main.transform);
            // Each Button call adds a ControllerCursorMove, which Column and ControllerInput then
            // look up.
            var play = Build.Button("Play", buttons.transform, "PLAY");
            var opt = Build.Button("Options", buttons.transform, "OPTIONS");
            var tutorial = Build.Button("Tutorial", buttons.transform, "TUTORIAL", () =>
            {
                KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                SceneManager.LoadScene(TutorialScene);
            });
            var quit = Build.Button("Quit", buttons.transform, "QUIT", menu.Quit);
            // Column links play, options, tutorial and quit top to bottom; play's up and quit's
            // down still point at themselves.
            Build.Column(play, opt, tutorial, quit);
            // Back on this panel goes to Quit, and the cursor starts on Play.
            Build.ControllerInput(buttons, quit, play);
            // The play menu gets the buttons panel so its Back can switch back to it.
            var playMenu = PlayMenuPanel(main.transform, buttons);
            Switch(play, buttons, playMenu);
            Switch(opt, buttons, OptionsPanel(main.transform, buttons));

            menu.startingUI = title;
            menu.mainMenu = main;
            menu.buttons = buttons;
            menu.playMenu = playMenu;
        }

        /// <summary>A MenuButton on the button that shows one panel in place of another.</summary>
        static void Switch(Button b, GameObject from, GameObject to)
        {
            var m = b.gameObject.AddComponent<MenuButton>();
            m.from = from;
            m.to = to;
            b.onClick.AddListener(m.PressedButton);
        }

        /// <summary>The chosen one of a group of buttons is marked by being non-interactable.</summary>
        static void Mark(Button[] group, int chosen)
        {
            // Marks the chosen button by making it non-interactable. For a group of three with
            // chosen 1, interactable becomes true, false, true.
            for (int i = 0; i < group.Length; i++) group[i].interactable = i != chosen;
        }

        static GameObject PlayMenuPanel(Transform parent, GameObject buttons)
        {
            var panel = Build.UI("PlayMenu", parent);
            // Starts hidden; the Play button's Switch shows it in place of the buttons.
            panel.SetActive(false);
            var p = panel.AddComponent<PlayMenu>();
            var t = panel.transform;

            var openFolder = Build.Button("OpenSongFolder", t, "OPEN SONG FOLDER", p.OpenSongLocation);
            var songFolders = Build.Button("SongFolders", t, "SONG FOLDERS");
            var bossFight = Build.Button("BossFight", t, "BOSS FIGHT");
            var backToRun = Build.Button("BackToRun", t, "BACK TO RUN");
            // Hidden at first, because the maps list shows first and only the boss view needs a
            // way back.
            backToRun.gameObject.SetActive(false);
            var close = Build.Button("Close", t, "BACK");
            Switch(close, panel, buttons);

            p.songContentViewer = Build.ScrollList("Songs", t, true);
            p.currentSongName = Build.Text("SongName", t, "");
            p.songButton = SongButtonPrefab();

            string[] modeNames = { "Follow", "Dodge", "Fight" };
            p.modes = new Button[modeNames.Length];
            for (int i = 0; i < modeNames.Length; i++)
            {
                int m = i;
                // The copy m keeps each lambda's own index; the shared loop variable i would be 3
                // for every button by the time one is clicked.
                p.modes[i] = Build.Button(modeNames[i], t, modeNames[i].ToUpper(), () => { p.SwitchMode(m); Mark(p.modes, m); });
            }
            string[] difficultyNames = { "Easy", "Normal", "Hard", "Insane" };
            // Five slots for four named difficulties; slot 4 is filled by the Custom button below.
            // Mark with an index from 0 to 3 leaves Custom interactable.
            p.difficulties = new Button[5];
            for (int i = 0; i < difficultyNames.Length; i++)
            {
                int d = i;
                p.difficulties[i] = Build.Button(difficultyNames[i], t, difficultyNames[i].ToUpper(), () => { p.ChangeDifficulty(d); Mark(p.difficulties, d); });
            }
            // Custom calls GoToCustom in place of ChangeDifficulty and Mark.
            p.difficulties[4] = Build.Button("Custom", t, "CUSTOM", p.GoToCustom);
            p.customMultiplier = Build.Text("Multiplier", t, "");

            var options = Build.UI("RunningOptions", t);
            p.runningOptions = options;
            p.minDis = Build.Text("MinDistanceText", options.transform, "");
            // The custom sliders take whole numbers. Their ranges are 1 to 20 for both distances,
            // starting at 8 and 10, 5 to 30 for speed, starting at 10, and 1 to 10 for lives,
            // starting at 5.
            p.minDisSlider = Build.Slider("MinDistance", options.transform, 1, 20, true, 8);
            p.maxDis = Build.Text("MaxDistanceText", options.transform, "");
            p.maxDisSlider = Build.Slider("MaxDistance", options.transform, 1, 20, true, 10);
            p.customSpeed = Build.Text("SpeedText", options.transform, "");
            p.customSpeedSlider = Build.Slider("Speed", options.transform, 5, 30, true, 10);
            p.customLives = Build.Text("LivesText", options.transform, "");
            p.customLivesSlider = Build.Slider("Lives", options.transform, 1, 10, true, 5);
            p.customInactive = Build.Image("CustomInactive", t);

            // Maps and bosses are horizontal lists, and the songs a vertical one.
            p.mapContentViewer = Build.ScrollList("Maps", t, false);
            p.mapButton = PictureButtonPrefab(false);
            p.maps = new[]
            {
                new MapPack { name = "City", sceneNumber = MapCity, image = Build.Art("city") },
                new MapPack { name = "Desert", sceneNumber = MapDesert, image = Build.Art("desert") },
            };
            p.bossContentViewer = Build.ScrollList("Bosses", t, false);
            p.bossButton = PictureButtonPrefab(true);
            // Each boss opens at a higher rank, from 1 for the robot to 3 for the UFO; level is
            // the scene index the fight loads.
            p.bosses = new[]
            {
                new BossPack { name = "ROBOT", mapName = "Factory", level = Robot, neededRank = 1, image = Build.Art("robot") },
                new BossPack { name = "SHARK", mapName = "Ocean", level = Shark, neededRank = 2, image = Build.Art("shark") },
                new BossPack { name = "UFO", mapName = "Space", level = UFO, neededRank = 3, image = Build.Art("ufo") },
            };
            // ScrollList returns the Content, so two parents up is the ScrollRect's object, the
            // whole list that gets shown or hidden.
            GameObject maps = p.mapContentViewer.parent.parent.gameObject, bosses = p.bossContentViewer.parent.parent.gameObject;
            bosses.SetActive(false);
            // Boss view: the boss list and BACK TO RUN replace the map list and BOSS FIGHT. The
            // listener below does the opposite.
            bossFight.onClick.AddListener(() =>
            {
                p.ReturnToBoss();
                maps.SetActive(false); bosses.SetActive(true);
                bossFight.gameObject.SetActive(false); backToRun.gameObject.SetActive(true);
            });
            backToRun.onClick.AddListener(() =>
            {
                p.ReturnToRun();
                bosses.SetActive(false); maps.SetActive(true);
                backToRun.gameObject.SetActive(false); bossFight.gameObject.SetActive(true);
            });

            p.practice = Build.Toggle("Practice", t, "PRACTICE MODE", false);
            // The play button is built with an empty label, and its Text is kept so the label can
            // be set later.
            p.playButton = Build.Button("PlaySong", t, "", p.ChooseSongAndMap);
            p.playButtonText = p.playButton.GetComponentInChildren<Text>();

            // The controller's links: the top row, the modes and difficulties, the custom sliders,
            // the maps or bosses, then practice and play; the songs sit on the left.
            Build.Row(openFolder, songFolders, bossFight, close);
            // BACK TO RUN takes BOSS FIGHT's place in the top row, so it gets the same neighbours
            // Row gave BOSS FIGHT: songFolders on the left and close on the right.
            Build.Link(backToRun, null, p.modes[0], songFolders, close);
            // Only down is set; a null leaves the left and right that Row already gave.
            Build.Link(songFolders, null, p.modes[0], null, null);
            Build.Link(bossFight, null, p.modes[0], null, null);
            // Close sits above the last mode, Fight.
            Build.Link(close, null, p.modes[2], null, null);
            Build.Row(p.modes);
            Build.Row(p.difficulties);
            Build.Column(p.minDisSlider, p.maxDisSlider, p.customSpeedSlider, p.customLivesSlider);
            // The first custom slider's up goes to Normal; Column already linked the sliders below
            // it.
            Build.Link(p.minDisSlider, p.difficulties[1], null, null, null);
            Build.Link(p.modes[0], bossFight, p.difficulties[0], openFolder, null);
            Build.Link(p.modes[1], bossFight, p.difficulties[1], null, null);
            Build.Link(p.modes[2], bossFight, p.difficulties[2], null, null);
            // Each difficulty's up goes to the mode above it, capped at the last mode. For Insane
            // (3) and Custom (4), Mathf.Min gives 2, Fight.
            for (int i = 0; i < 5; i++) Build.Link(p.difficulties[i], p.modes[Mathf.Min(i, 2)], null, null, null);
            // From practice, both down and right lead to the play button.
            Build.Link(p.practice, null, p.playButton, null, p.playButton);
            Build.Link(p.playButton, null, null, p.practice, null);
            // One entry for each mode button: their ControllerCursorMoves, kept for the play menu
            // to use.
            p.changeUpToButton = p.modes.Select(b => b.GetComponent<ControllerCursorMove>()).ToArray();
            // One entry for each of the five difficulty buttons. Every entry points at the first
            // custom slider, and in the next array at the play button.
            p.difficultyDownCustom = Enumerable.Repeat(Build.Rect(p.minDisSlider), 5).ToArray();
            p.difficultyDownFight = Enumerable.Repeat(Build.Rect(p.playButton), 5).ToArray();
            // Open Song Folder is both above and left of the songs list; the first mode is to its
            // right and practice below.
            p.aboveSongs = openFolder.GetComponent<ControllerCursorMove>();
            p.leftSongs = openFolder.GetComponent<ControllerCursorMove>();
            p.rightSongs = p.modes[0].GetComponent<ControllerCursorMove>();
            p.belowSongs = p.practice.GetComponent<ControllerCursorMove>();
            p.aboveMaps = p.customLivesSlider.GetComponent<ControllerCursorMove>();
            p.belowMaps = p.playButton.GetComponent<ControllerCursorMove>();
            p.aboveBoss = p.difficulties[0].GetComponent<ControllerCursorMove>();
            p.closeButton = close.GetComponent<ControllerCursorMove>();
            p.bossFightButton = bossFight.GetComponent<ControllerCursorMove>();
            p.backToRunButton = backToRun.GetComponent<ControllerCursorMove>();
            // The play menu's Back goes to close, and the cursor starts on the first mode.
            Build.ControllerInput(panel, close, p.modes[0]);
            // Built last, with the play menu as the panel its Done returns to.
            Switch(songFolders, panel, FoldersPanel(parent, panel));
            return panel;
        }

        /// <summary>Helper root, then the button with its name (the songs' grid is two levels up
        /// from the button).</summary>
        static GameObject SongButtonPrefab()
        {
            // A UI prefab, so the root has a RectTransform like the button under it.
            var root = Build.Prefab("Song", true);
            var b = Build.Button("SongButton", root.transform, "");
            var s = b.gameObject.AddComponent<SongButton>();
            // The SongButton's name field gets the label Text that Build.Button made.
            s.name = b.GetComponentInChildren<Text>();
            b.onClick.AddListener(s.Click);
            // The helper on the root holds the SongButton, one level below it.
            root.AddComponent<SongButtonHelper>().button = s;
            return root;
        }

        /// <summary>Helper root, a frame, then the button with its picture and name: a map's, or a
        /// boss's with a lock badge that tells the rank it opens at.</summary>
        static GameObject PictureButtonPrefab(bool boss)
        {
            string kind = boss ? "Boss" : "Map";
            var root = Build.Prefab(kind, true);
            // Root, then the frame image, then the button, whose own Image serves as the picture.
            var b = Build.Button(kind + "Button", Build.Image(kind + "Frame", root.transform).transform, "");
            Text name = b.GetComponentInChildren<Text>();
            Image image = b.GetComponent<Image>();
            if (boss)
            {
                var m = b.gameObject.AddComponent<BossButton>();
                (m.name, m.image) = (name, image);
                // The lock badge is a child of the button, and its text sits inside the badge.
                m.locked = Build.Image("Locked", b.transform).gameObject;
                m.tillrank = Build.Text("LockedText", m.locked.transform, "");
                b.onClick.AddListener(m.Click);
                root.AddComponent<BossButtonHelper>().button = m;
            }
            else
            {
                var m = b.gameObject.AddComponent<MapButton>();
                (m.name, m.image) = (name, image);
                b.onClick.AddListener(m.Click);
                root.AddComponent<MapButtonHelper>().button = m;
            }
            return root;
        }

        /// <summary>A button for a list entry: the button itself with its label.</summary>
        static GameObject ListButtonPrefab(string name)
        {
            // Unlike Build.Button, the Image, Button and navigation sit on the prefab's root
            // itself, with no helper above them and no click listener.
            var root = Build.Prefab(name, true);
            root.AddComponent<Image>();
            root.AddComponent<Button>();
            Build.Nav(root);
            Build.Text(name + " Text", root.transform, "");
            return root;
        }

        static GameObject FoldersPanel(Transform parent, GameObject playMenu)
        {
            var panel = Build.UI("SongFoldersMenu", parent);
            panel.SetActive(false);
            var d = panel.AddComponent<DirectoryMenu>();
            var t = panel.transform;
            string[] places = { "Songs", "Home", "Music" };
            var quick = new Button[places.Length];
            for (int i = 0; i < places.Length; i++)
            {
                int n = i;
                // n keeps each button's own place index, for the same reason as the mode buttons.
                quick[i] = Build.Button(places[i] + "Place", t, places[i].ToUpper(), () => d.OpenQuickAccess(n));
            }
            var up = Build.Button("Up", t, "UP", d.Up);
            var add = Build.Button("AddFolder", t, "ADD FOLDER", d.AddCurrent);
            var done = Build.Button("Done", t, "DONE");
            // Done hides this panel and shows the play menu again.
            Switch(done, panel, playMenu);
            d.currentPath = Build.Text("CurrentPath", t, "");
            d.content = Build.ScrollList("Folders", t, true);
            d.folderButton = ListButtonPrefab("Folder");

            // The chosen-folders list sits under its own DirectoryList object with its own scroll
            // view.
            var list = Build.Add<DirectoryList>("DirectoryList", t);
            list.content = Build.ScrollList("ChosenFolders", list.transform, true);
            list.directoryButton = ListButtonPrefab("Directory");
            d.directoryList = list;

            Build.Column(quick);
            // After Column stacks the places, this Row sends right from the first place to Up and
            // from Up to Done.
            Build.Row(quick[0], up, done);
            Build.Column(up, add);
            // Add's left goes to the last place, Music, and its right to Done; Column already gave
            // it Up above.
            Build.Link(add, null, null, quick[2], done);
            d.quickAccess = quick.Select(b => b.GetComponent<ControllerCursorMove>()).ToArray();
            d.aboveList = up.GetComponent<ControllerCursorMove>();
            d.belowList = add.GetComponent<ControllerCursorMove>();
            // Above, below and right of the chosen-folders list all lead to Done, and left leads
            // to Add.
            list.aboveList = list.belowList = list.rightList = done.GetComponent<ControllerCursorMove>();
            list.leftList = add.GetComponent<ControllerCursorMove>();
            Build.ControllerInput(panel, done, quick[0]);
            return panel;
        }

        static GameObject OptionsPanel(Transform parent, GameObject buttons)
        {
            var panel = Build.UI("OptionsMenu", parent);
            panel.SetActive(false);
            var o = panel.AddComponent<OptionsMenu>();
            var t = panel.transform;
            Build.Text("ResolutionTitle", t, "RESOLUTION");
            // Resolution and quality start with no options, unlike language, which lists its two
            // here.
            o.resolutions = Build.Dropdown("Resolution", t);
            Build.Text("QualityTitle", t, "QUALITY");
            o.qualities = Build.Dropdown("Quality", t);
            Build.Text("LanguageTitle", t, "LANGUAGE");
            o.languages = Build.Dropdown("Language", t, "English", "Español");
            o.fullscreen = Build.Toggle("Fullscreen", t, "FULLSCREEN", true);
            o.safemode = Build.Toggle("SafeMode", t, "SAFE MODE", false);
            o.invertMouse = Build.Toggle("InvertMouse", t, "INVERT MOUSE", false);
            o.showHand = Build.Toggle("ShowHand", t, "SHOW HAND", true);
            Build.Text("MusicTitle", t, "MUSIC VOLUME");
            // Music and sound run from 0 to 1 without whole numbers and start full, and
            // sensitivity runs from 0.1 to 10, starting at 1.
            o.music = Build.Slider("Music", t, 0, 1, false, 1);
            Build.Text("SoundTitle", t, "SOUND VOLUME");
            o.sound = Build.Slider("Sound", t, 0, 1, false, 1);
            Build.Text("SensitivityTitle", t, "SENSITIVITY");
            o.sensitivity = Build.Slider("Sensitivity", t, 0.1f, 10, false, 1);
            o.apply = Build.Button("Apply", t, "APPLY", o.ApplyChanges);
            // The MenuButton's from and to are set as Switch sets them, but only ApplyChanges is
            // added to onClick.
            var m = o.apply.gameObject.AddComponent<MenuButton>();
            m.from = panel;
            m.to = buttons;
            var back = Build.Button("OptionsBack", t, "BACK");
            Switch(back, panel, buttons);

            // Eleven controls from top to bottom; apply is last, so the cursor goes down from
            // sensitivity to apply.
            Build.Column(o.resolutions, o.qualities, o.languages, o.fullscreen, o.safemode, o.invertMouse, o.showHand,
                o.music, o.sound, o.sensitivity, o.apply);
            Build.Row(o.apply, back);
            // Back's up goes to sensitivity, and its left is apply from the Row above.
            Build.Link(back, o.sensitivity, null, null, null);
            Build.ControllerInput(panel, back, o.resolutions);
            return panel;
        }
    }
}
