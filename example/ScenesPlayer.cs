// The parts every play scene shares: the ground, the player with its gun and lock-on canvas, the
// camera that follows it, the hearts, the spectrum bars and the enemy.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Holds what BuildPlayer makes, for the scene builder to wire in: the run scene parents
        /// its UI to canvas and its spectrum bars to camera, and hands heart, life and hurt to its
        /// level generator.
        /// </summary>
        public class PlayerParts
        {
            public PlayerMovement movement;
            public Shooter shooter;
            public Camera camera;
            public Transform canvas;
            public GameObject heart;
            public Sprite life, hurt;
        }

        /// <summary>
        /// The canvas has no parent, so it is a root object; called with no argument it is named
        /// Canvas.
        /// </summary>
        static GameObject Canvas(string name = "Canvas")
        {
            var canvas = Build.UI(name, null);
            canvas.AddComponent<Canvas>();
            return canvas;
        }

        /// <summary>The pause screen: resume, or end the song or fight.</summary>
        static GameObject PauseUI(Transform canvas, UnityEngine.Events.UnityAction resume, string endName, string endLabel, UnityEngine.Events.UnityAction end)
        {
            // The title and the menu are both children of Paused, so showing or hiding the
            // returned object shows or hides the whole pause screen.
            var paused = Build.UI("Paused", canvas);
            Build.Text("Paused Title", paused.transform, "PAUSED");
            var menu = Build.UI("Pause Menu", paused.transform);
            var resumeButton = Build.Button("Resume", menu.transform, "RESUME", resume);
            var endButton = Build.Button(endName, menu.transform, endLabel, end);
            Build.Column(resumeButton, endButton);
            Build.ControllerInput(menu, resumeButton, resumeButton, endButton);
            return paused;
        }

        /// <summary>The enemy the spawners copy: a lock-on target that shots destroy.</summary>
        static GameObject EnemyPrefab()
        {
            var enemy = Build.Prefab("Enemy");
            // Build.Enemy is in both of the shooter's masks set in BuildPlayer, shotLayers and
            // enemyLayer, so shots can reach this enemy and lock onto it.
            enemy.tag = "LockOnable";
            enemy.layer = Build.Enemy;
            var box = enemy.AddComponent<BoxCollider>();
            // A 2 by 2 by 2 trigger box reports overlaps without physically blocking anything that
            // passes through it.
            box.size = Vector3.one * 2f;
            box.isTrigger = true;
            enemy.AddComponent<Enemy>().ani = enemy.AddComponent<Animator>();
            return enemy;
        }

        /// <summary>A long floor from behind the start to far ahead.</summary>
        static void Ground(float length = 20000f)
        {
            // With the default length of 20000, the centre z is 9950, so the floor runs from z -50
            // to 19950 and x -6 to 6. Its top face is at y 0.
            Build.Box("Ground", null, new Vector3(0, -0.5f, length / 2 - 50), new Vector3(12, 1, length), Build.Ground);
        }

        static GameObject SpectrumBar()
        {
            var bar = Build.Prefab("Spectrum Bar");
            bar.AddComponent<Renderer>();
            return bar;
        }

        /// <summary>The player at the start, its camera and the canvas for the play UI.</summary>
        static PlayerParts BuildPlayer(float speed = 12f)
        {
            var parts = new PlayerParts();
            // The canvas is made first because the lock-on canvas below is its child.
            var canvas = Canvas();
            parts.canvas = canvas.transform;

            // The camera starts 2.5 above and 4 behind the player's start; PlayerFollow is added
            // to it on the next lines.
            var cam = Build.Add<Camera>("Main Camera", null, new Vector3(0, 2.5f, -4f));
            cam.gameObject.tag = "MainCamera";
            var camAni = cam.gameObject.AddComponent<Animator>();
            cam.gameObject.AddComponent<PlayerFollow>();
            parts.camera = cam;

            // The controller is 2 high and centred at y 1.08, so its bottom sits 0.08 above the
            // ground's top face at y 0.
            var player = Build.Obj("Player", null, new Vector3(0, 1.08f, 0));
            player.tag = "Player";
            player.layer = Build.Player;
            var controller = player.AddComponent<CharacterController>();
            controller.height = 2f;
            controller.radius = 0.5f;
            var collisions = player.AddComponent<PlayerCollisions>();
            // Only Ground and Obstacle go into the collision mask; the Enemy, LockOn and Boss
            // layers are left out of it.
            collisions.collisionLayer = Build.Mask(Build.Ground, Build.Obstacle);
            var move = player.AddComponent<PlayerMovement>();
            move.speed = speed;
            move.stateVisualizer = Build.Obj("State", player.transform).transform;
            // The player's centre is kept within x ±3.75. With the 0.5 radius, its side reaches
            // ±4.25, the inner faces of the tutorial's walls.
            move.xRange = new Range(-3.75f, 3.75f);
            move.yRange = new Range(0f, 10f);
            // The Hand animator and the camera's animator both go to the movement component.
            move.ani = Build.Add<Animator>("Hand", move.stateVisualizer);
            move.camAni = camAni;
            parts.movement = move;

            // The gun shoots where the player faces; its shots fly from the muzzle.
            var lockOnCanvas = Build.UI("Lock On Canvas", canvas.transform);
            var lockOn = Build.Prefab("Lock On", true);
            lockOn.AddComponent<Image>();
            lockOn.AddComponent<lockOnVisual>();
            var max = Build.Prefab("Max", true);
            Build.Text("Max Text", max.transform, "MAX");

            var explode = Build.Prefab("Explosion");
            var shot = Build.Prefab("Shot");
            var s = shot.AddComponent<Shot>();
            s.line = shot.AddComponent<LineRenderer>();
            s.linePos = Build.Obj("Line Head", shot.transform).transform;
            // Each shot carries the explosion prefab, so a copied shot brings its own explosion
            // reference with it.
            s.explode = explode;

            var gun = Build.Obj("Gun", player.transform, new Vector3(0, 0.5f, 0));
            var shooter = gun.AddComponent<Shooter>();
            // The muzzle is 0.3 to the right of the gun, 0.2 below it and 0.5 in front of it.
            shooter.spawn = Build.Obj("Muzzle", gun.transform, new Vector3(0.3f, -0.2f, 0.5f)).transform;
            shooter.lockOnCanvas = lockOnCanvas.transform;
            shooter.lockOn = lockOn;
            shooter.maxObj = max;
            shooter.shot = shot;
            shooter.gunAni = gun.AddComponent<Animator>();
            // shotLayers adds Ground and Obstacle to the three target layers. enemyLayer holds
            // only those target layers.
            shooter.shotLayers = Build.Mask(Build.Ground, Build.Obstacle, Build.Enemy, Build.LockOn, Build.Boss);
            shooter.enemyLayer = Build.Mask(Build.Enemy, Build.LockOn, Build.Boss);
            parts.shooter = shooter;

            var heart = Build.Prefab("Heart", true);
            heart.AddComponent<Image>();
            parts.heart = heart;
            // Build.Art loads the sprites named life and hurt.
            parts.life = Build.Art("life");
            parts.hurt = Build.Art("hurt");
            return parts;
        }
    }
}
