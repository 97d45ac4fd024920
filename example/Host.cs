// The start's command side: it sets up the engine stand-in for a data folder and runs the typed
// commands against the loaded scene.
//   wait SECONDS        runs frames (60 a second)
//   press NAME          a key (KeyCode name) or virtual button down for one frame, then that frame
//   hold NAME / release NAME
//   axis NAME VALUE     sets an axis (Horizontal, ControllerVertical, ...)
//   click NAME          the active UI control of that name, or else the first that shows that
//                       text: a Button's onClick (when interactable), a Toggle flipped, a Dropdown
//                       opened; then one frame
//   set NAME VALUE      a Slider's, Dropdown's or Toggle's value; then one frame
//   controller on|off   a joystick connected or not
//   focus on|off        the window gets or loses focus (OnApplicationPause)
//   show                the loaded scene and every active Text with its text
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        public static bool Quit => Engine.quitRequested;

        /// <summary>A fresh engine whose data folder is the given one, with the boot scene loaded.</summary>
        public static void Start(string dataFolder)
        {
            Engine.Reset();
            Directory.CreateDirectory(dataFolder);
            Application.dataPath = dataFolder;
            Application.persistentDataPath = dataFolder;
            Scenes.Register();
            Engine.LoadScene(0);
        }

        public static void Execute(string line, TextWriter output)
        {
            string[] p = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0 || p[0].StartsWith("#")) return;
            // The rest of the line is the name; for axis and set, its last word is the value.
            string arg = p.Length > 1 ? p[1] : "", value = "";
            int last = arg.LastIndexOf(' ');
            if ((p[0] == "axis" || p[0] == "set") && last > 0) { value = arg.Substring(last + 1); arg = arg.Substring(0, last); }
            switch (p[0])
            {
                case "wait": Engine.Run(Number(arg), FrameTime); break;
                case "press": Input.Press(arg); Engine.Frame(FrameTime); break;
                case "hold": Input.Hold(arg); break;
                case "release": Input.Release(arg); break;
                case "axis": Input.SetAxis(arg, Number(value)); break;
                case "controller": Input.SetController(arg == "on"); break;
                case "focus": Engine.ApplicationPause(arg == "off"); break;
                case "click": Logged(() => Click(arg, output)); Engine.Frame(FrameTime); break;
                case "set": Logged(() => Set(arg, value, output)); Engine.Frame(FrameTime); break;
                case "show": Show(output); break;
                default: output.WriteLine("unknown command: " + line.Trim()); break;
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>A control's handlers: what they throw is logged and the program goes on, as the
        /// engine does for every other callback.</summary>
        static void Logged(Action handlers)
        {
            try { handlers(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>The first active object of that name in the loaded scenes.</summary>
        public static GameObject Find(string name)
        {
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t.name == name) return t.gameObject;
            return null;
        }

        /// <summary>The first active control that shows the text (its label, or a text inside it).</summary>
        static GameObject Shown(string text)
        {
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                if (t.text != text) continue;
                for (Transform c = t.transform; c != null; c = c.parent)
                    if (c.GetComponent<Selectable>()) return c.gameObject;
            }
            return null;
        }

        static void Click(string name, TextWriter output)
        {
            GameObject g = Find(name) ?? Shown(name);
            if (g == null) { output.WriteLine("no active control named " + name); return; }
            if (g.GetComponent<Button>() is Button b)
            {
                if (b.interactable) b.onClick.Invoke();
                else output.WriteLine(name + " is not interactable");
            }
            else if (g.GetComponent<Toggle>() is Toggle t) t.isOn = !t.isOn;
            else if (g.GetComponent<Dropdown>() is Dropdown d) d.Show();
            else output.WriteLine(name + " is not a button, toggle or dropdown");
        }

        static void Set(string name, string value, TextWriter output)
        {
            GameObject g = Find(name);
            if (g == null) output.WriteLine("no active control named " + name);
            else if (g.GetComponent<Slider>() is Slider s) s.value = Number(value);
            else if (g.GetComponent<Dropdown>() is Dropdown d) { d.value = (int)Number(value); d.Hide(); }
            else if (g.GetComponent<Toggle>() is Toggle t) t.isOn = value == "on" || value == "true" || value == "1";
            else output.WriteLine(name + " is not a slider, dropdown or toggle");
        }

        static void Show(TextWriter output)
        {
            output.WriteLine("scene " + Engine.activeScene);
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
                if (t.enabled && t.text != "") output.WriteLine("  " + t.name + ": " + t.text);
        }
    }
}
