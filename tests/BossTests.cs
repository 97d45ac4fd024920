// The boss fights (4 robot, 5 shark, 6 UFO) chosen in the play menu, and the tutorial (7), through
// the start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BossTests
{
    static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;
    static Boss Boss => Play.Find<Boss>();
    static bool Active(string name) => Play.Find(name) != null;
    static float Stat(string name) { SteamUserStats.GetStat(name, out float v); return v; }

    /// <summary>Runs frames, acting before each, until done (or the seconds run out).</summary>
    static void Until(Func<bool> done, float seconds, Action act = null)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
        {
            act?.Invoke();
            Engine.Frame(Example.Host.FrameTime);
        }
    }

    /// <summary>A fresh game at rank 3 with a kick song in its folder: the boss chosen in the play
    /// menu's boss list, fought on that difficulty.</summary>
    static void Fight(string boss, string difficulty, int seed)
    {
        string data = Play.Start();
        Play.Wav(Path.Combine(data, "Songs"), "fight.wav", 150, t => Play.Kick(t));
        SteamUserStats.SetStat("ACCSCORE", 10000000f);
        Play.Do("press Space", "click Play", "click BossFight", "click " + difficulty, "click " + boss);
        UnityEngine.Random.InitState(seed);
        Play.Do("click PlaySong", "wait 0.02");
        Assert.Equal(boss, Play.Find<BossFight>().statName);
    }

    /// <summary>What shows an attack under way: its objects, or the boss's body charging past.</summary>
    static IEnumerable<string> Attacks()
    {
        foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>())
            if (m is Rocket || m is BigLazer || m is Obstacle || m is FollowLazer || m is Enemy || m is Lazer) yield return m.GetType().Name;
        Transform body = Boss is SharkBoss s ? s.body : Boss is UFOBoss u ? u.UFOBody : null;
        if (body && body.position.z < Player.position.z) yield return "charge";
    }

    [Theory]
    [InlineData("ROBOT", 7, "Rocket BigLazer Obstacle")]
    [InlineData("SHARK", 10, "charge FollowLazer Enemy")]
    [InlineData("UFO", 8, "Lazer BigLazer charge")]
    public void BossFightIsWonWithShotsAndLockOns(string boss, int seed, string attacks)
    {
        Fight(boss, "Normal", seed);
        float max = Boss.maxHealth;

        // A lock-on volley before the first attack, then shots on the beats.
        Play.Do("hold Mouse1", "wait 1.2", "release Mouse1", "wait 1.2");
        Assert.InRange(Boss.health, max - 40, max - 10);
        float health = Boss.health;
        Play.Do("hold Mouse0");
        Until(() => Boss.health < health, 5);
        Play.Do("release Mouse0");
        Assert.True(Boss.health < health);

        // The attacks come on the beats and hurt the player (given lives enough to watch them all).
        Boss.lives = 99;
        var seen = new HashSet<string>();
        Until(() => seen.IsSupersetOf(attacks.Split(' ')), 100, () => seen.UnionWith(Attacks()));
        Assert.Superset(seen, attacks.Split(' ').ToHashSet());
        Assert.True(Boss.lives < 99);
        // The last attack ends too: the UFO comes home from its charge.
        if (Boss is UFOBoss ufo) { Until(() => !ufo.attacking, 20); Assert.False(ufo.attacking); }

        Boss.health = 1;
        Play.Do("hold Mouse0");
        Until(() => Play.Find<BossFight>().won, 30);
        // Won is won: a hit in the results wait takes no life, not even the last.
        Boss.lives = 1;
        Play.Do("release Mouse0", "wait 0.1");
        Assert.True(Active("Won") && !Active("Failed") && !Active("Gameplay"));
        Assert.Equal("Played on Normal", Play.Text("Difficulty"));
        Assert.Matches(@"^\d{1,3}(,\d{3})+$", Play.Text("Score"));
        Assert.Equal(2f, Stat(boss));
        Assert.Equal(10000000.0 + double.Parse(Play.Text("Score").Replace(",", "")), Stat("ACCSCORE"), 100.0);

        Play.Do("wait 5");
        Assert.False(Active("Boss Final UI"));
        Assert.Equal("Rank 3", Play.Text("Rank Before"));
        Assert.Equal("Rank " + InfoController.instance.leaderboard.rank, Play.Text("Rank After"));
        Assert.True(InfoController.instance.leaderboard.rank > 3);
        Play.Do("press Back");
        Assert.Equal(1, Engine.activeScene);
        Play.NoErrors();
    }

    [Theory]
    [InlineData("ROBOT", 22)]
    [InlineData("UFO", 15)]
    public void EachLaserAttackRollsItsOwnSideWeapons(string boss, int seed)
    {
        Fight(boss, "Hard", seed);
        Boss.lives = 99;
        // Rockets (robot) or side lasers (UFO) as each laser attack starts.
        (bool laser, bool extra) Now() => Boss is RobotBoss r ? (r.attacking && r.attack == RobotBoss.RobotAttack.lazerShot, r.shootRocketsToo)
            : Boss is UFOBoss u ? (u.attacking && u.attack == UFOBoss.UFOAttack.laserShot, u.shootLazersToo) : default;
        var rolls = new List<bool>();
        bool was = false;
        Play.Do("hold Mouse0");
        Until(() => rolls.SkipWhile(x => !x).Contains(false), 40, () =>
        {
            if (Now().laser && !was) rolls.Add(Now().extra);
            was = Now().laser;
        });
        // One laser attack with them, a later one without.
        Assert.Contains(false, rolls.SkipWhile(x => !x));
        Play.NoErrors();
    }

    [Fact]
    public void BossFightPausesRestartsEndsAndIsLost()
    {
        Fight("ROBOT", "Insane", 1);
        var fight = Play.Find<BossFight>();
        Play.Do("press Exit");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Active("Paused") && Active("Blur"));
        Assert.False(fight.GetComponent<AudioSource>().isPlaying);
        Play.Do("click Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active("Paused"));
        Assert.True(fight.GetComponent<AudioSource>().isPlaying);

        // R from the pause screen starts again with time running; so does Escape to the menu.
        Play.Do("press Exit", "press R", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(4, Engine.activeScene);
        Assert.NotSame(fight, Play.Find<BossFight>());
        Play.Do("press Exit", "click EndFight", "wait 0.1");
        Assert.True(Active("Failed") && !Active("Won"));
        Play.Do("wait 5");
        Assert.Equal(1, Engine.activeScene);

        // One heart on Insane: the first attack that lands ends the fight.
        Fight("ROBOT", "Insane", 1);
        Until(() => Play.Find<BossFight>().failed, 20);
        Play.Do("wait 0.1");
        Assert.True(Active("Failed"));
        Assert.Equal(0f, Stat("ROBOT"));
        Play.Do("wait 5");
        Assert.Equal(1, Engine.activeScene);

        Fight("ROBOT", "Insane", 1);
        Play.Do("press Exit", "press Escape");
        Assert.Equal(1, Engine.activeScene);
        Assert.Equal(1f, Time.timeScale);
        Play.NoErrors();
    }

    [Fact]
    public void TutorialStepsAdvanceOnTheirInputsThenSetTheStat()
    {
        Play.Start();
        Play.Do("press Space", "click Tutorial");
        var tut = Play.Find<Tutorial>();
        var player = Play.Find<PlayerMovement>();
        var texts = new List<string>();
        void Step(Action act)
        {
            int state = tut.tutorialState;
            Until(() => tut.tutorialState != state, 40, () =>
            {
                if (tut.tutorialInfo.text != "" && texts.LastOrDefault() != tut.tutorialInfo.text) texts.Add(tut.tutorialInfo.text);
                act();
            });
            Play.Do("release Space", "release LeftShift", "release Mouse0", "release Mouse1", "axis Horizontal 0");
        }
        void MoveTo(float x) => Input.SetAxis("Horizontal", Mathf.Abs(x - player.transform.position.x) < 0.2f ? 0 : Math.Sign(x - player.transform.position.x));

        Step(() => Input.SetAxis("Horizontal", Time.frameCount / 20 % 2 == 0 ? -1 : 1));
        Step(() => Input.Hold("Space"));
        Step(() => Input.Hold("LeftShift"));
        // To the right wall: jump beside it, jump off it and back, then drop from it.
        Step(() => { Input.SetAxis("Horizontal", 1); if (player.transform.position.x > 3.5f && !player.onWall) Input.Press("Space"); });
        Step(() => { Input.SetAxis("Horizontal", 1); if (player.onWall) Input.Press("Space"); });
        Step(() => { Input.SetAxis("Horizontal", 1); if (player.onWall) Input.Hold("LeftShift"); });
        Step(() => { MoveTo(0); Input.Hold("Mouse0"); });
        Step(() => { MoveTo(0); Input.Hold("Mouse1"); });
        for (int i = 0; i < 2; i++)
        {
            // The second time a single obstacle, passed before the step's first five seconds are up.
            if (i == 1) tut.obstacleTestOne = tut.obstacleTestOne.Take(1).ToArray();
            Step(() =>
            {
                var ob = Play.Find<Obstacle>();
                float d = ob ? ob.transform.position.z - player.transform.position.z : 99;
                if (ob && ob.lineHeight < 1 && d < 5) Input.Hold("LeftShift"); else Input.Release("LeftShift");
                if (ob && ob.lineHeight > 1 && d < 5.5f && d > 3.5f) Input.Hold("Space"); else Input.Release("Space");
            });
        }
        Step(() =>
        {
            var enemy = Object.FindObjectsOfType<Animator>().FirstOrDefault(a => a.CompareTag("LockOnable"));
            if (enemy) MoveTo(enemy.transform.position.x);
            if (Time.frameCount % 20 == 0) Input.Press("Mouse0");
        });
        Assert.Equal(new[]
        {
            "Move left and right", "Good job!", "Press SPACE to jump", "Good job!", "Hold LSHIFT or LCTRL to slide", "Good job!",
            "Jump beside a wall to run along it", "Good job!", "Press SPACE on the wall to wall jump", "Good job!",
            "Press LSHIFT or move away to drop from the wall", "Good job!", "Hold LMB to shoot on the beat", "Good job!",
            "Hold RMB to lock on, let go to fire", "Good job!", "Jump over and slide under the obstacles", "Good job!",
            "Again: shoot the targets as you pass", "Good job!", "Destroy all the enemies", "Good job!",
        }, texts);
        Play.Do("wait 0.1");
        Assert.Equal("Tutorial complete!", tut.tutorialInfo.text);
        Assert.Equal(0f, Stat("DIDTUT"));
        Play.Do("wait 5");
        Assert.Equal(1, Engine.activeScene);
        Assert.Equal(1f, Stat("DIDTUT"));

        Play.Do("press Space", "click Tutorial", "press Exit");
        Assert.Equal(1, Engine.activeScene);
        Play.NoErrors();
    }
}
