// The scene list: the index each scene is loaded by, and the boot scene (0).
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Register gives a builder to each of these nine indices; none is given to 8 to 11, so
        /// BadSong's 12 stands apart from the rest.
        /// </summary>
        public const int Boot = 0, Menu = 1, MapCity = 2, MapDesert = 3, Robot = 4, Shark = 5, UFO = 6, TutorialScene = 7, BadSong = 12;

        public static void Register()
        {
            // Names the layers before any scene is registered or built, because the builders put
            // boxes on the Ground, Enemy, Boss and other layers.
            Build.Layers();
            Engine.RegisterScene(Boot, BuildBoot);
            Engine.RegisterScene(Menu, BuildMenu);
            // Both maps share one run builder and differ only by the name the lambda passes.
            Engine.RegisterScene(MapCity, () => BuildRun("City"));
            Engine.RegisterScene(MapDesert, () => BuildRun("Desert"));
            Engine.RegisterScene(Robot, BuildRobot);
            Engine.RegisterScene(Shark, BuildShark);
            Engine.RegisterScene(UFO, BuildUFO);
            Engine.RegisterScene(TutorialScene, BuildTutorial);
            Engine.RegisterScene(BadSong, BuildBadSong);
        }

        /// <summary>The persistent controllers, then the menu.</summary>
        static void BuildBoot()
        {
            Build.Add<InfoController>("InfoController");

            // The controller cursor is built as a child of the KeyController's object and starts
            // hidden.
            var keys = Build.Add<KeyController>("KeyController");
            var cursor = Build.UI("Controller Cursor", keys.transform);
            cursor.AddComponent<UnityEngine.UI.Image>();
            cursor.SetActive(false);
            keys.controllerCursor = cursor.transform;

            Build.Add<LanguageController>("LanguageController");

            var sfx = Build.Add<SFXController>("SFXController");
            sfx.buttonSFX = Build.Blank("button");
            sfx.hurtSFX = Build.Blank("hurt");
            sfx.shotSFX = Build.Blank("shot");

            // Loads the menu once the boot scene's controllers exist, so the menu scene can reach
            // them.
            SceneManager.LoadScene(Menu);
        }

        /// <summary>Shown for a song with too few beats: a message and a way back to the menu.</summary>
        static void BuildBadSong()
        {
            var canvas = Build.UI("Canvas", null);
            canvas.AddComponent<Canvas>();
            var panel = Build.UI("Bad Song", canvas.transform);
            Build.Text("Message", panel.transform, "This song doesn't have enough beats to play.");
            var back = Build.Button("Back To Menu", panel.transform, "BACK TO MENU", () =>
            {
                // Puts the controller cursor back under the KeyController's own object, its parent
                // from the boot scene, before the menu is loaded.
                KeyController.instance.controllerCursor.SetParent(KeyController.instance.transform);
                SceneManager.LoadScene(Menu);
            });
            // The one button is both Back's button and the control the cursor starts on.
            Build.ControllerInput(panel, back, back);
        }
    }
}
