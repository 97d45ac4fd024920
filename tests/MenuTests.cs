// The menu scene through the start: title and main menu, the song library and folders, the play
// setup, the options, controller navigation and the Steam profile; then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Most facts end with Play.NoErrors after their last step. PlaySetup instead expects exactly one
/// exception, from a song that does not decode. The game's songs live in the Songs folder under the
/// path that Play.Start returns.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// The sample audio (kick.mp3, kick.ogg) is copied from here into the game's Songs folder. This
    /// folder sits next to the test binaries and is not the one the game scans.
    /// </summary>
    static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");

    /// <summary>
    /// The names come in the order FindObjectsOfType returns the buttons. The asserts below compare
    /// that order, so they depend on it matching the list's order.
    /// </summary>
    static string[] Songs() => UnityEngine.Object.FindObjectsOfType<SongButton>().Select(b => b.name.text).ToArray();
    /// <summary>
    /// This throws when the name is not found or the object has no Button. Use it only for objects
    /// the step before has shown.
    /// </summary>
    static bool Interactable(string name) => Play.Find(name).GetComponent<Button>().interactable;
    /// <summary>
    /// This returns the name of the cursor's parent, which is the widget it sits on. A controller
    /// move therefore shows as a new name.
    /// </summary>
    static string Cursor() => KeyController.instance.controllerCursor.parent.name;

    /// <summary>The stick pushed one way for a frame, then let go, times over.</summary>
    static string[] Push(string axis, int value, int times = 1) =>
        Enumerable.Repeat(new[] { $"axis {axis} {value}", "wait 0.02", $"axis {axis} 0", "wait 0.02" }, times).SelectMany(c => c).ToArray();

    [Fact]
    public void TitleAndMainMenu()
    {
        // Before a key is pressed, only the title shows and the menu music plays. The Buttons
        // group appears only after the press.
        Play.Start();
        Assert.Equal("PRESS ANY KEY", Play.Text("PressAnyKey"));
        Assert.Null(Play.Find("Buttons"));
        Assert.True(Play.Find<Menu>().menuMusic.isPlaying);
        Play.Do("press Space");
        Assert.Null(Play.Find("Title"));
        Play.Do("click Play");
        Assert.NotNull(Play.Find("PlayMenu"));
        Assert.Null(Play.Find("Buttons"));
        Play.Do("click Close", "click Options");
        Assert.NotNull(Play.Find("OptionsMenu"));
        Play.Do("click OptionsBack", "press Escape");
        Assert.NotNull(Play.Find("Title"));
        // Escape on the title screen asks the engine to quit, rather than going back a level.
        Play.Do("press Escape");
        Assert.True(Engine.quitRequested);
        Play.NoErrors();

        // In a second start, the Tutorial button loads scene 7 straight from the main menu.
        Play.Start();
        Play.Do("press Space", "click Tutorial");
        Assert.Equal(7, Engine.activeScene);
    }

    [Fact]
    public void SongLibraryAndFolders()
    {
        // The More folder sits inside Songs but is not scanned until it is added as a chosen
        // folder.
        string data = Play.Start(), songs = Path.Combine(data, "Songs"), more = Path.Combine(songs, "More");
        Play.Do("press Space", "click Play");
        // With an empty Songs folder, both captions ask for music and the Play button is disabled.
        Assert.Equal("PLEASE IMPORT MUSIC", Play.Text("SongName"));
        Assert.Equal("PLEASE IMPORT MUSIC", Play.Text("PlaySong Text"));
        Assert.False(Interactable("PlaySong"));

        // Songs put in the opened folder show when the game gets the focus back.
        Play.Do("click OpenSongFolder");
        // The opened path is the Songs folder with a trailing separator and every '/' turned into
        // '\'. For example, data + "/Songs/" becomes data\Songs\.
        Assert.Equal((data + "/Songs/").Replace('/', '\\'), Engine.openedUrls.Last());
        // Opening the folder leaves full screen. The check after the focus returns shows it comes
        // back.
        Assert.False(Screen.fullScreen);
        File.Copy(Path.Combine(Data, "kick.mp3"), Path.Combine(songs, "a.mp3"));
        File.Copy(Path.Combine(Data, "kick.ogg"), Path.Combine(songs, "b.ogg"));
        Play.Wav(more, "c.wav", 1, t => Play.Kick(t));
        File.Copy(Path.Combine(Data, "kick.mp3"), Path.Combine(more, "d.mp3"));
        // Losing and regaining focus makes the game rescan. Only a.mp3 and b.ogg, which sit at the
        // top level, are listed. The c and d files in More are not.
        Play.Do("focus off", "focus on", "wait 0.02");
        Assert.True(Screen.fullScreen);
        Assert.Equal(new[] { "a", "b" }, Songs());
        Assert.True(Interactable("PlaySong"));

        // With the controller: into More, then ADD FOLDER. The Songs folder reached by UP is the
        // one already chosen. MP3s of every folder first, then OGGs, then WAVs.
        Play.Do("controller on", "click SongFolders", "wait 0.02");
        // Right once, down once, then Submit enters the More entry of the folder browser.
        // CurrentPath then becomes the More path.
        Play.Do(Push("ControllerHorizontal", 1).Concat(Push("ControllerVertical", -1)).Append("press Submit").ToArray());
        Assert.Equal(more, Play.Text("CurrentPath"));
        Play.Do(Push("ControllerHorizontal", 1).Concat(Push("ControllerVertical", -1)).Append("press Submit").ToArray());
        // After More is opened a second time, Up returns to Songs and AddFolder adds More. That
        // gives two chosen folders, hence two Directory Text rows.
        Play.Do("click Up", "click AddFolder");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Text>().Count(x => x.name == "Directory Text"));
        Play.Do("click Done");
        // The order goes by format before folder. The MP3s come first (a from Songs, d from More),
        // then b.ogg, then c.wav.
        Assert.Equal(new[] { "a", "d", "b", "c" }, Songs());

        // UP, DONE, down to the first chosen folder, which goes.
        Play.Do("click SongFolders", "wait 0.02");
        // Right twice and down once reach the first chosen folder, which is Songs. Submit removes
        // it, so only More's d and c stay.
        Play.Do(Push("ControllerHorizontal", 1, 2).Concat(Push("ControllerVertical", -1)).Append("press Submit").ToArray());
        Play.Do("click Done");
        Assert.Equal(new[] { "d", "c" }, Songs());
        // The chosen folders are kept under the "directories" key. After the removal it holds only
        // the More path.
        Assert.Equal(more, PlayerPrefs.GetString("directories"));
        Play.NoErrors();

        // UP at the root stays there; a chosen folder deleted from disk is left out.
        Play.Do(Enumerable.Repeat("click Up", 20).Prepend("click SongFolders").ToArray());
        // Twenty Ups from any depth stop at the root "/" and go no further.
        Assert.Equal("/", Play.Text("CurrentPath"));
        Directory.Delete(more, true);
        // More is deleted before the restart. With it gone and Songs removed earlier, no song is
        // left, so the empty-library caption returns.
        Play.Restart(data);
        Play.Do("press Space", "click Play");
        Assert.Equal("PLEASE IMPORT MUSIC", Play.Text("SongName"));
        Play.NoErrors();
    }

    [Fact]
    public void PlaySetup()
    {
        // Songs gets one song in each format: one.mp3, two.ogg and three.wav.
        string data = Play.Start(), songs = Path.Combine(data, "Songs");
        File.Copy(Path.Combine(Data, "kick.mp3"), Path.Combine(songs, "one.mp3"));
        File.Copy(Path.Combine(Data, "kick.ogg"), Path.Combine(songs, "two.ogg"));
        Play.Wav(songs, "three.wav", 1, t => Play.Kick(t));
        // An accumulated score of 5,000,000 gives rank 2, as RankFromAccumulatedScore checks. That
        // rank decides which boss buttons are locked below.
        SteamUserStats.SetStat("ACCSCORE", 5000000f);
        Play.Do("press Space", "click Play");
        Assert.Equal("PLAY 'FOLLOW' ON 'CITY'", Play.Text("PlaySong Text"));
        // The default setup, Follow on City, shows a multiplier of 1.50.
        Assert.Equal("Multiplier: 1.50", Play.Text("Multiplier"));

        Play.Do("click two");
        Play.Do("click Desert");
        Play.Do("click Dodge", "click Hard");
        Assert.Equal("two", Play.Text("SongName"));
        Assert.Equal("PLAY 'DODGE' ON 'DESERT'", Play.Text("PlaySong Text"));
        Assert.Equal("Lives: 3", Play.Text("LivesText"));
        // Dodge on Hard raises the multiplier to 3.50. The chosen difficulty's button is then
        // disabled (next assert), so it cannot be chosen twice.
        Assert.Equal("Multiplier: 3.50", Play.Text("Multiplier"));
        Assert.False(Interactable("Hard"));

        Play.Do("click Custom", "set Speed 20", "set MinDistance 5", "click Practice");
        // Custom with speed 20 and minimum distance 5 gives a multiplier of 19.00. The speed is
        // also stored in InfoController, and Practice sets goToPracticeMode.
        Assert.Equal("Multiplier: 19.00", Play.Text("Multiplier"));
        Assert.Equal(20, InfoController.instance.customSpeed);
        Assert.True(InfoController.instance.goToPracticeMode);

        // Rank 2: the shark is open, the UFO is not.
        Play.Do("click BossFight");
        Assert.Null(Play.Find("Maps"));
        // Of the three boss buttons, only the third shows its lock. The lock caption names rank 3,
        // one above the current rank 2.
        Assert.Equal(new[] { false, false, true }, UnityEngine.Object.FindObjectsOfType<BossButton>().Select(b => b.locked.activeSelf));
        Assert.Equal("UNLOCKED AT RANK 3", Play.Text("LockedText"));
        // A locked boss can still be chosen and named in the caption, but the Play button stays
        // disabled until an open boss is chosen.
        Play.Do("click UFO");
        Assert.Equal("FIGHT 'UFO' ON 'SPACE'", Play.Text("PlaySong Text"));
        Assert.False(Interactable("PlaySong"));
        Play.Do("click SHARK");
        Assert.True(Interactable("PlaySong"));
        Play.NoErrors();

        // BackToRun followed by Play starts the chosen song, two.ogg, in scene 3. Its length is
        // checked to lie between 2.9 and 3.1 seconds.
        Play.Do("click BackToRun", "click PlaySong");
        Assert.Equal(3, Engine.activeScene);
        Assert.Equal("two", InfoController.instance.song.name);
        Assert.InRange(InfoController.instance.song.length, 2.9f, 3.1f);

        Play.Restart(data);
        Play.Do("press Space", "click Play", "click BossFight");
        Play.Do("click three");
        Play.Do("click SHARK");
        Play.Do("click PlaySong");
        Assert.Equal(5, Engine.activeScene);
        // three.wav, fought against the shark, opens scene 5. Its length equals 1 to three decimal
        // places.
        Assert.Equal(1f, InfoController.instance.song.length, 3);

        Play.Restart(data);
        // With nothing clicked, the first song, one.mp3, is played, in scene 2.
        Play.Do("press Space", "click Play", "click PlaySong");
        Assert.Equal(2, Engine.activeScene);
        Assert.Equal("one", InfoController.instance.song.name);
        Assert.InRange(InfoController.instance.song.length, 2.9f, 3.2f);

        // A song that does not decode: the error is logged, the menu stays.
        File.WriteAllBytes(Path.Combine(songs, "broken.ogg"), new byte[5000]);
        Play.Restart(data);
        Play.Do("press Space", "click Play", "click broken", "click PlaySong", "wait 0.1");
        Assert.Equal(1, Engine.activeScene);
        Assert.Single(Engine.exceptions);
    }

    [Fact]
    public void OptionsAreAppliedSavedAndReadBack()
    {
        string data = Play.Start();
        Play.Do("press Space", "click Options");
        // These defaults match the stubs: quality level 2 is named High, and the screen size is
        // 1920 x 1080.
        Assert.Equal("High", Play.Text("Quality Label"));
        Assert.Equal("1920 x 1080", Play.Text("Resolution Label"));
        // Only sizes of the screen's aspect are listed.
        Assert.Equal(new[] { "1280 x 720", "1600 x 900", "1920 x 1080" }, Play.Find("Resolution").GetComponent<Dropdown>().options.Select(o => o.text));
        // Resolution index 1 of the three listed sizes is 1600 x 900. Fullscreen starts on, so the
        // click turns it off.
        Play.Do("set Quality 0", "set Resolution 1", "click Fullscreen", "click SafeMode", "click InvertMouse", "click ShowHand",
            "set Music 0.5", "set Sound 0.25", "set Sensitivity 3", "set Language 1", "click Apply", "wait 0.1");
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(1600, Screen.width);
        Assert.False(Screen.fullScreen);
        // The menu reloads in the new language, back on the play menu.
        Assert.Equal("ATRÁS", Play.Text("Close Text"));
        // The music volume is the slider value times 0.0625: 0.5 * 0.0625 = 0.03125.
        Assert.Equal(0.5f * 0.0625f, Play.Find<Menu>().menuMusic.volume);
        Play.NoErrors();

        // After the restart every option is read back from PlayerPrefs. ShowHand reads false, so
        // the click turned off a setting that starts on.
        Play.Restart(data);
        InfoController info = InfoController.instance;
        // SafeMode and InvertMouse read true after their clicks, so both start off.
        Assert.Equal((true, true, false), (info.safemode, info.invertMouse, info.showHand));
        Assert.Equal((0.5f, 0.25f, 3f), (info.musicVolume, info.soundVolume, info.mouseSensitivity));
        Assert.Equal("PULSA CUALQUIER TECLA", Play.Text("PressAnyKey"));
        Play.Do("press Space", "click Options");
        Assert.Equal("Español", Play.Text("Language Label"));
        Assert.Equal(("1600 x 900", "Low"), (Play.Text("Resolution Label"), Play.Text("Quality Label")));
        Assert.False(Play.Find("Fullscreen").GetComponent<Toggle>().isOn);
        Assert.Equal("IDIOMA", Play.Text("LanguageTitle"));
        Assert.True(Play.Find("SafeMode").GetComponent<Toggle>().isOn);
        Assert.Equal(3f, Play.Find("Sensitivity").GetComponent<Slider>().value);
        Play.NoErrors();
    }

    [Fact]
    public void ControllerNavigation()
    {
        string data = Play.Start();
        File.Copy(Path.Combine(Data, "kick.mp3"), Path.Combine(data, "Songs", "one.mp3"));
        File.Copy(Path.Combine(Data, "kick.ogg"), Path.Combine(data, "Songs", "two.ogg"));
        Play.Do("press Space", "controller on", "wait 0.02");
        // With the controller on after the title, the cursor starts on Play.
        Assert.Equal("Play", Cursor());
        // A link the scene never set: no move, and no error.
        Play.Find("Play").GetComponent<ControllerCursorMove>().left = null;
        Play.Do(Push("ControllerHorizontal", -1));
        Assert.Equal("Play", Cursor());
        Play.Do(Push("ControllerVertical", -1));
        Play.Do("press Submit");
        // Down and Submit from Play lead into the options, with the cursor on the Resolution
        // dropdown.
        Assert.Equal("Resolution", Cursor());

        // The dropdown opens, moves up one entry and closes on it.
        Play.Do("press Submit");
        Assert.True(Play.Find("Resolution").GetComponent<Dropdown>().expanded);
        // Resolution starts at index 2, 1920 x 1080. One entry up is 1600 x 900, which Submit
        // keeps.
        Play.Do(Push("ControllerVertical", 1));
        Play.Do("press Submit");
        Assert.Equal("1600 x 900", Play.Text("Resolution Label"));

        // Three steps down reach Fullscreen, and Submit switches it off from its default of on.
        Play.Do(Push("ControllerVertical", -1, 3));
        Play.Do("press Submit");
        Assert.False(Play.Find("Fullscreen").GetComponent<Toggle>().isOn);
        Play.Do(Push("ControllerVertical", -1, 6));
        // The slider axis is held for half a second. The sensitivity then has to land between 1.45
        // and 1.55.
        Play.Do("axis ControllerSlider 1", "wait 0.5", "axis ControllerSlider 0");
        Assert.InRange(Play.Find("Sensitivity").GetComponent<Slider>().value, 1.45f, 1.55f);

        // Back to the main buttons, into the play menu and down its song list.
        Play.Do("press Back");
        Assert.Equal("Play", Cursor());
        Play.Do("press Submit");
        Play.Do(Push("ControllerHorizontal", -1));
        Play.Do(Push("ControllerVertical", -1, 2));
        Play.Do("press Submit");
        // Left into the song list and two steps down choose the second song. chosenSong is
        // zero-based, so that is index 1.
        Assert.Equal(1, Play.Find<PlayMenu>().chosenSong);
        Play.NoErrors();
    }

    [Fact]
    public void SteamProfileAndStatsReset()
    {
        string data = Play.Start();
        Play.Do("press Space", "wait 0.05");
        // With no score, the Steam profile shows the name Player and rank 1. The avatar sprite's
        // texture is 184 pixels wide.
        Assert.Equal("Player", Play.Text("PlayerName"));
        Assert.Equal("Rank 1", Play.Text("PlayerRank"));
        Assert.Equal(184, Play.Find("Avatar").GetComponent<Image>().sprite.texture.width);

        // The stats outlast the program: the rank after a second start.
        SteamUserStats.SetStat("ACCSCORE", 5000000f);
        // A second run over the same data folder must show Rank 2. This proves the stat set here
        // outlives the first program.
        Assert.Contains("PlayerRank: Rank 2", Play.Program(data, "wait 0.5", "press Space", "wait 0.05", "show"));
        // Y alone keeps ACCSCORE. With R held, Y deletes it, so GetStat then reports it missing.
        Play.Do("press Y");
        Assert.True(SteamUserStats.GetStat("ACCSCORE", out float _));
        Play.Do("hold R", "press Y", "release R");
        Assert.False(SteamUserStats.GetStat("ACCSCORE", out float _));
        Play.NoErrors();
    }

    [Fact]
    public void FightModeHasFixedMultipliersAndNoCustom()
    {
        Play.Start();
        // Custom is clicked before Fight mode. Fight then resets the difficulty to 1, disables
        // Custom and hides the running options.
        Play.Do("press Space", "click Play", "click Custom", "click Fight");
        Assert.Equal(1, Play.Find<PlayMenu>().difficulty);
        Assert.False(Interactable("Custom"));
        Assert.Null(Play.Find("RunningOptions"));
        Assert.Equal("Multiplier: 1.00", Play.Text("Multiplier"));
        Play.Do("click Insane");
        // In Fight mode the multiplier depends only on the difficulty: 1.00 for Normal and 4.00
        // for Insane.
        Assert.Equal("Multiplier: 4.00", Play.Text("Multiplier"));
        Play.Do("click Follow");
        // Going back to Follow enables Custom again.
        Assert.True(Interactable("Custom"));
        Play.NoErrors();
    }

    [Fact]
    public void RankFromAccumulatedScoreAndNumbersWithoutDecimals()
    {
        Play.Start();
        // Rank changes at 5,000,000 accumulated points: 4,999,999 is still rank 1 and 5,000,000 is
        // rank 2. By 12,000,000 it is rank 3.
        foreach ((float score, int rank) in new[] { (0f, 1), (4999999f, 1), (5000000f, 2), (12000000f, 3) })
        {
            SteamUserStats.SetStat("ACCSCORE", score);
            InfoController.instance.UpdateStats();
            Assert.Equal(rank, InfoController.instance.leaderboard.rank);
        }
        // noDecimal keeps the thousands commas and drops the decimal part: "1,234.50" gives
        // "1,234". A string with no point, like "7", stays as it is.
        Assert.Equal("1,234", InfoController.noDecimal("1,234.50"));
        Assert.Equal("7", InfoController.noDecimal("7"));
    }
}
