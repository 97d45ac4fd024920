// The run scenes (2 City, 3 Desert): the level generator with its obstacles, the game controller,
// the player, the music the player hears, the enemies, and the play, pause, score and rank screens.
using UnityEngine;
using UnityEngine.Audio;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildRun(string map)
        {
            Build.Obj(map); // the map's scenery: blank placeholder art
            Ground();
            var parts = BuildPlayer();
            var canvas = parts.canvas;

            // The song as the player hears it: its beats fire the gun and drive the enemies, its
            // spectrum raises the bars beside the path.
            var music = Build.Obj("Music");
            var heard = music.AddComponent<AudioSource>();
            heard.outputAudioMixerGroup = new AudioMixerGroup { audioMixer = new AudioMixer() };
            music.AddComponent<AudioProcessor>();
            var playerProcessor = music.AddComponent<PlayerProcessor>();
            playerProcessor.holder = Build.Obj("Spectrum", parts.camera.transform, new Vector3(0, -2.5f, 4f)).transform;
            playerProcessor.spectrumObj = SpectrumBar();
            playerProcessor.localStartPos = new Vector3(6f, 0f, 0f);

            // Play UI: score, multiplier with its bar, song progress and the on-line indicator.
            var gameplay = Build.UI("Gameplay UI", canvas);
            var score = Build.Text("Score", gameplay.transform, "0");
            var multiplierUI = Build.UI("Multiplier UI", gameplay.transform);
            var current = Build.Text("Multiplier", multiplierUI.transform, "x1");
            var wanted = Build.Text("Next Multiplier", multiplierUI.transform, "x2");
            var bar = Build.Image("Multiplier Bar", multiplierUI.transform);
            playerProcessor.songProgress = Build.Image("Song Progress", gameplay.transform).transform;
            var onLine = Build.Image("On Line", gameplay.transform);
            onLine.color = new Color(1f, 1f, 1f, 0f);
            var info = Build.Text("Starting Info", canvas, "");
            var countdown = Build.Text("Countdown", canvas, "");
            var practice = Build.Text("Practice", canvas, "PRACTICE MODE").gameObject;
            var blur = Build.Image("Blur", canvas).gameObject;

            var game = Build.Add<GameController>("Game Controller");
            game.scoreUI = score;
            game.multiplierUI = multiplierUI.transform;
            game.currentMultiplierUI = current;
            game.wantedMultiplierUI = wanted;
            game.percentBar = Build.Rect(bar);

            // Pause: resume, or end the song and go to the score screen.
            game.pausedUI = PauseUI(canvas, game.Unpause, "EndSong", "END SONG", game.FinishGame);

            var scoreUI = Build.UI("Score Screen", canvas).AddComponent<FinalScoreUI>();
            Transform s = scoreUI.transform;
            scoreUI.difficulty = Build.Text("Difficulty", s, "");
            scoreUI.mulitplier = Build.Text("Score Multiplier", s, "");
            scoreUI.percent = Build.Text("Percent", s, "");
            scoreUI.startScore = Build.Text("Start Score", s, "");
            scoreUI.score = Build.Text("Final Score", s, "");
            scoreUI.distance = Build.Text("Distance", s, "");
            scoreUI.distanceSlid = Build.Text("Distance Slid", s, "");
            scoreUI.distanceWall = Build.Text("Distance Wall", s, "");
            scoreUI.enemies = Build.Text("Enemies", s, "");
            scoreUI.obstacles = Build.Text("Obstacles", s, "");
            scoreUI.songCount = Build.Text("Song Count", s, "");
            scoreUI.restart = Build.Text("Restart", s, "PRESS RESTART TO PLAY AGAIN");

            var rankUI = Build.UI("Rank Screen", canvas).AddComponent<RankUI>();
            rankUI.rankBefore = Build.Text("Rank Before", rankUI.transform, "");
            rankUI.rankAfter = Build.Text("Rank After", rankUI.transform, "");
            rankUI.scoreGained = Build.Text("Score Gained", rankUI.transform, "");

            // The level generator: its own muted copy of the song runs startTime ahead for the
            // beats and the three band levels that shape the line.
            var levelObj = Build.Obj("Level Generator");
            var hidden = levelObj.AddComponent<AudioSource>();
            hidden.volume = 0f;
            levelObj.AddComponent<AudioProcessor>();
            Obstacles(levelObj.AddComponent<ObstaclesHolder>());
            var level = levelObj.AddComponent<LevelGenerator>();
            level.bassReader = Reader("Bass", levelObj.transform, hidden, 20f, 250f, 3f);
            level.midReader = Reader("Mid", levelObj.transform, hidden, 250f, 4000f, 6f);
            level.highReader = Reader("High", levelObj.transform, hidden, 4000f, 20000f, 15f);
            level.playersSource = heard;
            level.playerPos = Build.Obj("Line Anchor", null, new Vector3(0, 1.08f, 0)).transform;
            level.spawnPos = Build.Obj("Spawn").transform;
            level.line = Build.Add<LineRenderer>("Line");
            level.onLineVisualizer = onLine;
            level.scoreUI = scoreUI;
            level.rankUI = rankUI;
            level.gameplayUI = gameplay.transform;
            level.blur = blur;
            level.startingInfo = info;
            level.startingCountdown = countdown;
            level.practiceUI = practice;
            level.canvas = canvas;
            level.heart = parts.heart;
            level.life = parts.life;
            level.hurt = parts.hurt;

            // Enemies keep ahead of the player at about the gun's height, within the path.
            var enemies = Build.Add<EnemyGenerator>("Enemy Generator");
            enemies.enemy = EnemyPrefab();
            enemies.height = 1.6f;
            enemies.spawnRadius = 2.5f;
        }

        /// <summary>The obstacle prefabs of each kind. They are spawned at x = 0 on the ground;
        /// the path runs from x -4.25 to 4.25.</summary>
        static void Obstacles(ObstaclesHolder obstacles)
        {
            var hurdle = Obstacle("Hurdle", 2f, false, 0.5f, Part(0, 0.5f, 0.25f, 8.5f, 1, 0.5f));
            var slide = Obstacle("Slide Bar", 0.5f, false, 2f, Part(0, 2.25f, 1, 8.5f, 2, 2));
            // A side's obstacles come when the line is on that side (|x| > 1.25): a block leaving
            // that side open, or a wall to run on where the line swings out just before it.
            var leftGap = Obstacle("Left Gap", 1f, false, 2f, Part(1.875f, 1.5f, 1, 4.75f, 3, 2));
            var rightGap = Obstacle("Right Gap", 1f, false, 2f, Part(-1.875f, 1.5f, 1, 4.75f, 3, 2));
            var leftWall = Obstacle("Left Wall", 2f, true, 6f, Part(-4.5f, 2.5f, 1, 0.5f, 5, 10));
            var rightWall = Obstacle("Right Wall", 2f, true, 6f, Part(4.5f, 2.5f, 1, 0.5f, 5, 10));
            var midHurdle = Obstacle("Mid Hurdle", 2f, false, 0.5f, Part(0, 0.5f, 0.25f, 3.5f, 1, 0.5f));
            var midSlide = Obstacle("Mid Slide", 0.5f, false, 2f, Part(0, 2.25f, 1, 3.5f, 2, 2));
            leftWall.GetComponent<Obstacle>().pauseTime = rightWall.GetComponent<Obstacle>().pauseTime = 10f;
            obstacles.allObstacles = new[] { hurdle, slide };
            obstacles.leftObstacles = new[] { leftGap, leftWall };
            obstacles.rightObstacles = new[] { rightGap, rightWall };
            obstacles.midObstacles = new[] { midHurdle, midSlide };
        }

        static VisModifierValueReader Reader(string name, Transform parent, AudioSource source, float min, float max, float sensitivity)
        {
            var r = Build.Add<VisModifierValueReader>(name, parent);
            r.source = source;
            r.minFrequency = min;
            r.maxFrequency = max;
            r.sensitivity = sensitivity;
            return r;
        }

        static (Vector3 center, Vector3 size) Part(float x, float y, float z, float w, float h, float d) =>
            (new Vector3(x, y, z), new Vector3(w, h, d));

        /// <summary>An obstacle prefab: solid boxes on the Obstacle layer and, just in front of
        /// them at the gun's height, a small lock-on target.</summary>
        static GameObject Obstacle(string name, float lineHeight, bool wallJump, float length, params (Vector3 center, Vector3 size)[] parts)
        {
            var g = Build.Prefab(name);
            var o = g.AddComponent<Obstacle>();
            o.lineHeight = lineHeight;
            o.isWallJump = wallJump;
            o.length = length;
            o.removeDistance = length + 10f;
            for (int i = 0; i < parts.Length; i++)
                Build.Box(name + " Part " + i, g.transform, parts[i].center, parts[i].size, Build.Obstacle);
            o.target = Build.Box("Target", g.transform, new Vector3(0, 1.6f, -0.5f), Vector3.one * 0.75f, Build.LockOn, true).gameObject;
            return g;
        }
    }
}
