// The boss fights (4 robot, 5 shark, 6 UFO): the player, the fight that plays the chosen song, the
// boss on a holder that keeps pace with the player, and the fight's UI (hearts, health bar, pause,
// results and rank screens).
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The parts every fight shares; makeBoss builds the boss under the holder that
        /// follows the player.</summary>
        static void BuildFight(string statName, bool ground, Func<PlayerParts, Transform, Boss> makeBoss)
        {
            if (ground) Ground();
            var p = BuildPlayer();

            var g = Build.Obj("Boss Fight");
            g.AddComponent<AudioSource>().outputAudioMixerGroup = new AudioMixerGroup { audioMixer = new AudioMixer() };
            g.AddComponent<AudioProcessor>();
            var fight = g.AddComponent<BossFight>();
            fight.statName = statName;
            fight.player = p.movement;
            fight.playerShooter = p.shooter;
            fight.spectrumObj = SpectrumBar();
            fight.holder = Build.Obj("Spectrum", p.camera.transform, new Vector3(0, -2.5f, 4)).transform;
            fight.localStartPos = new Vector3(6, 0, 0);

            var holder = Build.Obj("Boss Holder");
            holder.AddComponent<PlayerFollow>();
            Boss boss = makeBoss(p, holder.transform);
            fight.currentBoss = boss;

            var gameplay = Build.UI("Gameplay", p.canvas);
            fight.gameplay = gameplay;
            boss.canvas = Build.UI("Hearts", gameplay.transform).transform;
            boss.heart = p.heart;
            boss.life = p.life;
            boss.hurt = p.hurt;
            Build.Text("Boss Name", gameplay.transform, statName);
            boss.healthBar = Build.Image("Boss Health", gameplay.transform).gameObject;

            fight.blur = Build.Image("Blur", p.canvas).gameObject;
            fight.blur.SetActive(false);

            fight.pausedUI = PauseUI(p.canvas, fight.Unpause, "EndFight", "END FIGHT", fight.End);
            fight.pausedUI.SetActive(false);

            var final = Build.UI("Boss Final UI", p.canvas).AddComponent<BossFinalUI>();
            final.won = Build.UI("Won", final.transform);
            Build.Text("Won Title", final.won.transform, "BOSS DEFEATED");
            final.difficulty = Build.Text("Difficulty", final.won.transform, "");
            final.mulitplier = Build.Text("Multiplier", final.won.transform, "");
            Build.Text("Start Score Label", final.won.transform, "START SCORE");
            final.startScore = Build.Text("Start Score", final.won.transform, "");
            final.elapsed = Build.Text("Elapsed", final.won.transform, "");
            Build.Text("Speed Bonus Label", final.won.transform, "SPEED BONUS");
            final.averageMulti = Build.Text("Speed Bonus", final.won.transform, "");
            Build.Text("Score Label", final.won.transform, "FINAL SCORE");
            final.score = Build.Text("Score", final.won.transform, "");
            final.fail = Build.UI("Failed", final.transform);
            Build.Text("Failed Title", final.fail.transform, "BOSS FIGHT FAILED");
            final.gameObject.SetActive(false);
            fight.bossFinalUI = final;

            var rank = Build.UI("Rank UI", p.canvas).AddComponent<RankUI>();
            Build.Text("Rank Title", rank.transform, "LEADERBOARD RANK");
            rank.rankBefore = Build.Text("Rank Before", rank.transform, "");
            rank.rankAfter = Build.Text("Rank After", rank.transform, "");
            rank.scoreGained = Build.Text("Score Gained", rank.transform, "");
            rank.gameObject.SetActive(false);
            fight.rankUI = rank;
        }

        /// <summary>A part of a boss that shots hurt: a trigger box on the Boss layer.</summary>
        static BossHurters Hurter(string name, Transform parent, Vector3 position, Vector3 size, Boss boss)
        {
            var h = Build.Box(name, parent, position, size, Build.Boss, true).gameObject.AddComponent<BossHurters>();
            h.hurtHim = boss;
            return h;
        }

        /// <summary>A trigger box that rays pass through (Ignore Raycast) and that hurts the player.</summary>
        static HurtTrigger Bite(string name, Transform parent, Vector3 position, Vector3 size) =>
            Build.Box(name, parent, position, size, 2, true).gameObject.AddComponent<HurtTrigger>();

        /// <summary>The line that shows where a laser will go.</summary>
        static AimVisual Aim(string name, Transform parent, Vector3 position)
        {
            var a = Build.Add<AimVisual>(name, parent, position);
            a.gameObject.AddComponent<LineRenderer>();
            return a;
        }

        static GameObject BigLazerPrefab()
        {
            var l = Build.Prefab("Big Lazer");
            l.AddComponent<LineRenderer>();
            l.AddComponent<BigLazer>();
            return l;
        }

        static void BuildRobot() => BuildFight("ROBOT", true, (p, holder) =>
        {
            var robot = Build.Add<RobotBoss>("Robot Boss", holder);
            var body = Build.Obj("Robot Body", robot.transform, new Vector3(0, 0, 15)).transform;
            robot.body = body;
            robot.hurters = new[]
            {
                Hurter("Robot Chest", body, new Vector3(0, 2.5f, 0), new Vector3(6, 3, 2), robot),
                Hurter("Robot Head", body, new Vector3(0, 5, 0), new Vector3(2, 2, 2), robot),
            };
            var protector = Build.Box("Protector", body, new Vector3(0, 3, -2), new Vector3(9, 7, 0.5f), Build.Boss, true);
            protector.gameObject.SetActive(false);
            robot.protector = protector.transform;

            // The arms turn to the player, so the rockets fly at it.
            var rocket = Build.Prefab("Rocket");
            rocket.layer = Build.Enemy;
            var shell = rocket.AddComponent<BoxCollider>();
            shell.isTrigger = true;
            shell.size = new Vector3(0.5f, 0.5f, 1);
            rocket.AddComponent<Rocket>().explosion = Build.Prefab("Explosion");
            robot.rocket = rocket;
            Transform[] spawns = new Transform[2];
            for (int i = 0; i < 2; i++)
            {
                var arm = Build.Add<JointLookAt>(i == 0 ? "Left Arm" : "Right Arm", body, new Vector3(i == 0 ? -4 : 4, 3, 0));
                arm.lookAt = p.movement.transform;
                spawns[i] = Build.Obj("Rocket Spawn", arm.transform, new Vector3(0, 0, 1)).transform;
            }
            robot.rocketSpawn = spawns[0];
            robot.rocketSpawn2 = spawns[1];
            robot.rocketParent = holder;

            robot.bigLazer = BigLazerPrefab();
            robot.aimVisual = Aim("Left Aim", body, new Vector3(-2.5f, 6, -2.5f));
            robot.aimVisual2 = Aim("Right Aim", body, new Vector3(2.5f, 6, -2.5f));

            // The run's obstacles (ScenesRun.cs): a side's list leaves that side open.
            robot.obstacles = Build.Add<ObstaclesHolder>("Obstacles");
            Obstacles(robot.obstacles);
            robot.spawn = Build.Obj("Obstacle Spawn", holder, new Vector3(0, 0, 30)).transform;
            // Where a player who never stops would be; the robot moves it on.
            robot.playerPos = Build.Obj("Player Pos", null, p.movement.transform.position).transform;
            return robot;
        });

        // No ground: the follow laser aims at the player's feet, and a floor would stop it short.
        // The player runs on its invisible floor (PlayerMovement.yRange.min).
        static void BuildShark() => BuildFight("SHARK", false, (p, holder) =>
        {
            var shark = Build.Add<SharkBoss>("Shark Boss", holder);
            // The shark's mouth is on its back (-z) side: it turns its back to the player to aim.
            var body = Build.Obj("Shark Body", shark.transform, new Vector3(0, 2, 20)).transform;
            shark.body = body;
            shark.sharkAni = body.gameObject.AddComponent<Animator>();
            shark.bodyHurtTrigger = Bite("Shark Bite", body, Vector3.zero, new Vector3(2, 2, 5));
            Hurter("Shark Hide", body, Vector3.zero, new Vector3(2, 2, 4), shark);
            shark.lazerSpawn = Build.Obj("Shark Mouth", body, new Vector3(0, 0, -3)).transform;
            shark.lazerSpawn.localEulerAngles = new Vector3(0, 180, 0);
            var lazer = Build.Prefab("Follow Lazer");
            lazer.AddComponent<LineRenderer>();
            lazer.AddComponent<FollowLazer>();
            shark.lazerObj = lazer;
            shark.xValues = new Range(-3.75f, 3.75f);
            shark.yValues = new Range(1, 5);
            shark.beatTillEnemyAttack = new Range(20, 40);
            shark.beatTillEnemySpawn = new Range(2, 5);

            var spawner = Build.Add<EnemyGenerator>("Enemy Spawner");
            spawner.enemy = EnemyPrefab();
            shark.enemySpawner = spawner;
            return shark;
        });

        static void BuildUFO() => BuildFight("UFO", true, (p, holder) =>
        {
            var ufo = Build.Add<UFOBoss>("UFO Boss", holder);
            ufo.ground = Build.Mask(Build.Ground);
            var body = Build.Obj("UFO Body", ufo.transform, new Vector3(0, 3, 20)).transform;
            ufo.UFOBody = body;
            // After a charge it comes back in from further out than its home depth.
            ufo.returnLocalZ = 40;
            ufo.heightFlux = Build.Obj("Height Flux", body).transform;
            ufo.spinner = Build.Obj("Spinner", ufo.heightFlux).transform;
            Hurter("UFO Hull", ufo.heightFlux, Vector3.zero, new Vector3(5, 1.5f, 5), ufo);
            Hurter("UFO Core", ufo.heightFlux, new Vector3(0, -1.25f, 0), new Vector3(2, 1.5f, 2), ufo);
            Bite("UFO Ram", ufo.heightFlux, new Vector3(0, -0.5f, 0), new Vector3(5, 3, 5));
            ufo.aimVisual = Aim("UFO Aim", ufo.heightFlux, new Vector3(0, -1.25f, -3));
            ufo.bigLazer = BigLazerPrefab();

            // Side lasers rise from the ground under two points beside the UFO.
            ufo.spawn_One = Build.Obj("Laser Spawn One", body, new Vector3(-2, 0, 0)).transform;
            ufo.spawn_Two = Build.Obj("Laser Spawn Two", body, new Vector3(2, 0, 0)).transform;
            var lazer = Build.Prefab("Lazer");
            lazer.AddComponent<LineRenderer>();
            var beam = lazer.AddComponent<BoxCollider>();
            beam.isTrigger = true;
            beam.center = new Vector3(0, 0.5f, 0);
            beam.size = new Vector3(0.5f, 1, 0.5f);
            lazer.layer = 2; // Ignore Raycast: its own upward ray must pass through it.
            lazer.AddComponent<Lazer>();
            ufo.lazer = lazer;
            return ufo;
        });
    }
}
