// The tutorial (7): a steady beat, the player between two long walls, the step text, a spawn for
// the practice enemies and one for the test obstacles, both kept ahead of the player.
using System;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildTutorial()
        {
            const float length = 20000f;
            Ground(length);
            var p = BuildPlayer();
            // Walls to run on: their inner faces at |x| = 4.25, where the player's side reaches.
            Build.Box("Left Wall", null, new Vector3(-4.75f, 3, length / 2 - 50), new Vector3(1, 6, length), Build.Obstacle);
            Build.Box("Right Wall", null, new Vector3(4.75f, 3, length / 2 - 50), new Vector3(1, 6, length), Build.Obstacle);

            var g = Build.Obj("Tutorial");
            var source = g.AddComponent<AudioSource>();
            source.clip = TutorialSong();
            source.loop = true;
            g.AddComponent<AudioProcessor>();
            var tut = g.AddComponent<Tutorial>();
            var cam = p.camera.transform;
            tut.spectrumObj = SpectrumBar();
            tut.holder = Build.Obj("Spectrum", cam, new Vector3(0, -2.5f, 4)).transform;
            tut.localStartPos = new Vector3(6, 0, 0);

            // The practice enemies spread over a flat area at the gun's height (y scale 0.25), so
            // each one can be hit by moving sideways.
            tut.enemySpawn = Build.Obj("Enemy Spawn", cam, new Vector3(0, -1, 15)).transform;
            tut.enemySpawn.localScale = new Vector3(1, 0.25f, 1);
            var enemy = Build.Prefab("Practice Enemy");
            enemy.tag = "LockOnable";
            enemy.layer = Build.Enemy;
            enemy.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            enemy.AddComponent<Animator>();
            tut.fakeEnemy = enemy;

            tut.obstacleSpawn = Build.Obj("Obstacle Spawn", cam, new Vector3(0, -2.5f, 30)).transform;
            // The run's obstacles (ScenesRun.cs), as wide as the path between the walls.
            var hurdle = Obstacle("Hurdle", 2f, false, 0.5f, Part(0, 0.5f, 0.25f, 8.5f, 1, 0.5f));
            tut.obstacleTestOne = new[] { hurdle, Obstacle("Slide Bar", 0.5f, false, 2f, Part(0, 2.25f, 1, 8.5f, 2, 2)), hurdle };

            tut.tutorialInfo = Build.Text("Tutorial Info", p.canvas, "");
            tut.information = new[]
            {
                "Move left and right",
                "Press JUMP to jump",
                "Hold SLIDE or SLIDETWO to slide",
                "Jump beside a wall to run along it",
                "Press JUMP on the wall to wall jump",
                "Press SLIDE or move away to drop from the wall",
                "Hold SHOOT to shoot on the beat",
                "Hold LOCKON to lock on, let go to fire",
                "Jump over and slide under the obstacles",
                "Again: shoot the targets as you pass",
                "Destroy all the enemies",
            };
            tut.finishedText = "Tutorial complete!";
        }

        /// <summary>A minute of kick drum, one every half second.</summary>
        static AudioClip TutorialSong()
        {
            const int rate = 22050;
            var data = new float[rate * 60];
            for (int i = 0; i < data.Length; i++)
            {
                double k = (double)i / rate % 0.5;
                data[i] = (float)(0.8 * Math.Sin(2 * Math.PI * 60 * k) * Math.Exp(-k * 30));
            }
            var clip = AudioClip.Create("Tutorial Song", data.Length, 1, rate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}
