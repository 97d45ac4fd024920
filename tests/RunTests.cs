// The run scenes (2 City, 3 Desert): follow, dodge and fight runs, practice, a song with too few
// beats, and the rules of the multiplier and the score screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class RunTests
{
    /// <summary>Kicks every half second under a 1 kHz tone that swells and fades: the tone moves
    /// the line.</summary>
    static float Song(double t) => Play.Kick(t) + (float)(0.3 * Math.Sin(2 * Math.PI * 1000 * t) * (0.5 + 0.5 * Math.Sin(t)));

    /// <summary>A fresh game that plays a song made for the test, as the play menu does.</summary>
    static InfoController Run(InfoController.GameMode mode, float seconds, Func<double, float> signal = null, int difficulty = 1, bool practice = false, int map = Example.Scenes.MapCity)
    {
        string data = Play.Start();
        var info = InfoController.instance;
        info.path = Play.Wav(Path.Combine(data, "Songs"), "song.wav", seconds, signal ?? Song);
        info.currentGamemode = mode;
        info.difficulty = difficulty;
        info.goToPracticeMode = practice;
        info.loadMapLevel = map;
        info.HitPlay();
        Play.Do("wait 0.1");
        return info;
    }

    static LevelGenerator Level => LevelGenerator.instance;
    static GameController Game => GameController.instance;
    static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;
    static bool Active(string name) => Play.Find(name) != null;
    static int Hearts => Object.FindObjectsOfType<Image>().Count(i => i.name == "Heart(Clone)");
    static float Stat(string name) { SteamUserStats.GetStat(name, out float v); return v; }

    /// <summary>Plays along: keeps to the line, jumps what the line rises over and slides under
    /// what it dips under.</summary>
    static void Steer(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            Vector3 p = Player.position;
            Input.SetAxis("Horizontal", Mathf.Clamp((Level.playerPos.position.x - p.x) * 4, -1, 1));
            var next = Object.FindObjectsOfType<Obstacle>().FirstOrDefault(o =>
                o.transform.position.z + o.length > p.z - 0.5f && o.transform.position.z - p.z < 3f);
            if (next && next.lineHeight > 1 && !next.isWallJump && next.transform.position.z - p.z < 1.5f) Input.Hold("Space");
            else Input.Release("Space");
            if (next && next.lineHeight < 1) Input.Hold("LeftShift"); else Input.Release("LeftShift");
            Engine.Frame(Example.Host.FrameTime);
        }
    }

    /// <summary>Runs until the song has ended.</summary>
    static void Finish()
    {
        for (int i = 0; i < 3600 && !Level.finished; i++) Engine.Frame(Example.Host.FrameTime);
    }

    /// <summary>Moves sideways until the gun points at an enemy; returns it.</summary>
    static Enemy Aim()
    {
        Transform gun = Play.Find<Shooter>().transform;
        for (int i = 0; i < 600; i++)
        {
            var e = Object.FindObjectsOfType<Enemy>().FirstOrDefault(x => Mathf.Abs(x.transform.position.y - gun.position.y) < 0.9f);
            float dx = e ? e.transform.position.x - gun.position.x : 0;
            Input.SetAxis("Horizontal", Mathf.Clamp(dx * 4, -1, 1));
            if (e && Mathf.Abs(dx) < 0.3f) { Input.SetAxis("Horizontal", 0); return e; }
            Engine.Frame(Example.Host.FrameTime);
        }
        return null;
    }

    [Fact]
    public void FollowRunScoresAndRanks()
    {
        var info = Run(InfoController.GameMode.follow, 24);
        info.scorePerRank = 50000;
        Assert.Equal("FOLLOW THE LINE : DODGE OBSTACLES", Play.Text("Starting Info"));
        Assert.Equal("3", Play.Text("Countdown"));
        Assert.Equal(5, Hearts);

        // Left alone, the player runs into an obstacle, falls behind the line and loses a heart.
        Play.Do("wait 6");
        Assert.NotEmpty(Object.FindObjectsOfType<Obstacle>());
        Assert.InRange(Level.lives, 1, 4);
        Assert.Equal(5 - Level.lives, Object.FindObjectsOfType<Image>().Count(i => i.sprite == Level.hurt));

        // Exit pauses time and music and goes on again; so does Resume.
        var music = Play.Find("Music").GetComponent<AudioSource>();
        Play.Do("press Exit");
        float t = music.time;
        Play.Do("wait 1");
        Assert.True(Active("Paused"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(t, music.time);
        Play.Do("press Exit");
        Assert.False(Active("Paused"));
        Assert.True(music.isPlaying);
        Play.Do("press Exit", "click Resume");
        Assert.False(Game.paused);
        Assert.Equal(1f, Time.timeScale);

        // R starts the song again with every heart, from the pause screen too, with time running.
        Play.Do("press Exit", "press R", "wait 1.1");
        Assert.Equal(5, Level.lives);
        Assert.Equal("2", Play.Text("Countdown"));

        // Kept on the line for 20 s the score climbs at x2.
        Steer(27.5f);
        Assert.Equal(5, Level.lives);
        Assert.Equal(2, Game.multiplier);
        Assert.False(Active("Gameplay UI"));
        Assert.Equal("Played on Normal", Play.Text("Difficulty"));
        Assert.Equal("Songs Beat on Normal: +1", Play.Text("Song Count"));
        Assert.Equal("Finished Song 100% : x1", Play.Text("Percent"));
        Assert.Equal(Game.scored.ToString("N0"), Play.Text("Start Score"));
        Assert.Equal("240", Play.Text("Distance"));
        Assert.Equal("PRESS R TO PLAY AGAIN", Play.Text("Restart"));
        int dodged = int.Parse(Play.Text("Obstacles"));
        Assert.True(dodged > 10);
        Assert.Equal(dodged, Stat("OBSTCLS"));
        Assert.Equal(1, Stat("N_SONGS"));
        float score = Stat("ACCSCORE");
        string whole = InfoController.noDecimal(score.ToString("N2"));
        Assert.Equal(whole, Play.Text("Final Score"));

        // Five seconds later the rank screen replaces it.
        Play.Do("wait 5.1");
        Assert.False(Active("Score Screen"));
        Assert.Equal("Rank 1", Play.Text("Rank Before"));
        Assert.Equal("Rank " + (1 + (int)(score / 50000)), Play.Text("Rank After"));
        Assert.Equal("+" + whole, Play.Text("Score Gained"));
        Assert.Equal(0, Hearts);
        Play.Do("press Exit", "wait 0.1");
        Assert.Equal(Example.Scenes.Menu, Engine.activeScene);
        Play.NoErrors();
    }

    [Fact]
    public void DodgeRunScoresAtX4AndEndsFromPause()
    {
        Run(InfoController.GameMode.dodge, 12, map: Example.Scenes.MapDesert);
        Assert.True(Active("Desert"));
        Assert.Equal("DODGE ONCOMING OBSTACLES", Play.Text("Starting Info"));
        Play.Do("wait 5");
        Assert.False(Active("Line"));
        Assert.False(Active("Multiplier UI"));
        Assert.Equal(4, Game.multiplier);
        var obstacles = Object.FindObjectsOfType<Obstacle>();
        Assert.NotEmpty(obstacles);
        Assert.All(obstacles, o => Assert.Equal(0f, o.transform.position.x));

        // Always on the line, each frame adds on-line time x speed x 4.
        double scored = Game.scored;
        float onLine = Game.onLineTime;
        Engine.Frame(Example.Host.FrameTime);
        Assert.Equal(scored + Mathf.RoundToInt(onLine * Level.moveSpeed * 4), Game.scored);

        Play.Do("press Exit", "click EndSong");
        Assert.True(Level.finished);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("", Play.Text("Song Count"));
        Assert.StartsWith("Finished Song 1", Play.Text("Percent"));
        // Left alone, the player ran into an obstacle: a hit is no dodge.
        Assert.Equal(4, Level.lives);
        Assert.Equal("0", Play.Text("Obstacles"));
        Play.NoErrors();
    }

    [Fact]
    public void FightRunLocksOnShootsAndIsAttacked()
    {
        Run(InfoController.GameMode.fight, 20);
        Assert.Equal("FOLLOW THE LINE : KILL ALL ENEMIES", Play.Text("Starting Info"));
        Play.Do("wait 4.5");
        Assert.NotEmpty(EnemyGenerator.instance.enemies);
        Assert.Empty(Object.FindObjectsOfType<Obstacle>());

        // Held lock-on marks the enemy on the beats; let go, the next beat's volley kills it.
        var shooter = Play.Find<Shooter>();
        Enemy enemy = Aim();
        Play.Do("hold Mouse1", "wait 1");
        Assert.Equal(enemy.gameObject, Assert.Single(shooter.lockedOnTo).obj);
        Assert.Equal(enemy.transform, Play.Find<lockOnVisual>().target);
        Play.Do("release Mouse1", "wait 1.5");
        Assert.False(enemy);
        Assert.Empty(shooter.lockedOnTo);

        // A single shot kills one too.
        enemy = Aim();
        Play.Do("press Mouse0", "wait 1.5");
        Assert.False(enemy);

        // An enemy left alone attacks when its beats run out.
        while (!Play.Find<Enemy>()) Engine.Frame(Example.Host.FrameTime);
        enemy = Play.Find<Enemy>();
        enemy.beatsLeft = 2;
        Play.Do("wait 1.5");
        Assert.False(enemy);
        Assert.True(Level.lives < 5);
        Finish();
        // Shots of one volley landing in the same step each count the kill, so two enemies give 2 or more.
        Assert.True(Stat("KILLS") >= 2);
        Assert.Equal(Stat("KILLS").ToString(), Play.Text("Enemies"));
        Play.NoErrors();
    }

    [Fact]
    public void PracticeGoesOnUnscoredWithoutLives()
    {
        var info = Run(InfoController.GameMode.follow, 14, difficulty: 3, practice: true);
        Assert.False(Active("Practice"));
        Play.Do("wait 6");
        Assert.Equal(0, Level.lives);
        Assert.True(Active("Practice"));
        Assert.True(info.isInPractice);
        Assert.False(Active("Multiplier UI"));
        Assert.Equal(0, Hearts);
        double scored = Game.scored;
        Play.Do("wait 5");
        Assert.False(Level.finished);
        Assert.Equal(scored, Game.scored);
        Finish();
        Assert.Equal("", Play.Text("Song Count"));
        Assert.DoesNotContain("100%", Play.Text("Percent"));
        Play.NoErrors();
    }

    [Fact]
    public void SongWithTooFewBeatsGoesToBadSong()
    {
        Run(InfoController.GameMode.follow, 12, t => 0f);
        Play.Do("wait 9.8");
        Assert.Equal(Example.Scenes.MapCity, Engine.activeScene);
        Play.Do("wait 0.2");
        Assert.Equal(Example.Scenes.BadSong, Engine.activeScene);

        // A steady beat plays on; its spectrum raises the bars beside the path and the tone,
        // swelling and fading, moves the line to one side, to the other and back.
        Run(InfoController.GameMode.follow, 14, t => Play.Kick(t) + (float)(0.3 * Math.Sin(2 * Math.PI * 1000 * t) * (0.5 + 0.5 * Math.Sin(3 * t))));
        var sides = new List<int>();
        for (int i = 0; i < 13 * 4; i++)
        {
            Steer(0.25f);
            int side = Math.Abs(Level.playerPos.position.x) > 1 ? Math.Sign(Level.playerPos.position.x) : 0;
            if (side != 0 && side != sides.LastOrDefault()) sides.Add(side);
        }
        Assert.Equal(new[] { 1, -1, 1 }, sides.Take(3));
        Assert.Equal(Example.Scenes.MapCity, Engine.activeScene);
        Transform bars = Play.Find("Spectrum").transform;
        Assert.Equal(24, bars.childCount);
        Assert.Contains(Enumerable.Range(0, 24), i => bars.GetChild(i).localScale.y > 1);
        var line = Play.Find("Line").GetComponent<LineRenderer>();
        var xs = Enumerable.Range(0, line.positionCount).Select(i => line.GetPosition(i).x).ToList();
        Assert.True(xs.Max() - xs.Min() > 0.5f);
        Play.NoErrors();
    }

    [Fact]
    public void MultiplierStepsAndScoreScreenFigures()
    {
        Run(InfoController.GameMode.follow, 12);
        // During the countdown only the test sets the on-line time.
        foreach (var (time, multiplier, bar) in new[] { (5f, 1, 0.25f), (35f, 3, 0.5f), (200f, 16, 1f) })
        {
            Game.onLineTime = time;
            Engine.Frame(Example.Host.FrameTime);
            Assert.Equal(multiplier, Game.multiplier);
            Assert.Equal("x" + multiplier, Play.Text("Multiplier"));
            Assert.Equal("x" + Math.Min(multiplier + 1, 16), Play.Text("Next Multiplier"));
            Assert.Equal(bar, Game.percentBar.localScale.x, 3);
        }

        InfoController.instance.difficulty = 3;
        FinalScoreUI ui = Level.scoreUI;
        ui.UpdateScoreUI(1.5f, 0.876f, 1234.996, 1000, 240, 12, 30, 2, 7, false);
        Assert.Equal("Played on Insane", ui.difficulty.text);
        Assert.Equal("Songs Beat on Insane: +1", ui.songCount.text);
        Assert.Equal("Finished Song 88% : x0.88", ui.percent.text);
        Assert.Equal("Score Multiplied by x1.5", ui.mulitplier.text);
        Assert.Equal("1,235", ui.score.text);
        Assert.Equal("1,000", ui.startScore.text);
        Assert.Equal("PRESS R TO PLAY AGAIN", ui.restart.text);
        ui.UpdateScoreUI(1f, 0.5f, 10, 10, 0, 0, 0, 0, 0, true);
        Assert.Equal("", ui.songCount.text);
    }
}
