// Helpers the scene builders share: objects, boxes, prefabs, UI controls and blank placeholder art.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    public static class Build
    {
        public const int Ground = 8, Player = 9, Enemy = 10, LockOn = 11, Obstacle = 12, Boss = 13;

        /// <summary>Names the layers the scenes use.</summary>
        public static void Layers()
        {
            Engine.layers[0] = "Default";
            Engine.layers[2] = "Ignore Raycast";
            Engine.layers[Ground] = "Ground";
            Engine.layers[Player] = "Player";
            Engine.layers[Enemy] = "Enemy";
            Engine.layers[LockOn] = "LockOn";
            Engine.layers[Obstacle] = "Obstacle";
            Engine.layers[Boss] = "Boss";
        }

        public static int Mask(params int[] layers)
        {
            int m = 0;
            foreach (int l in layers) m |= 1 << l;
            return m;
        }

        public static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = localPosition;
            return g;
        }

        public static T Add<T>(string name, Transform parent = null, Vector3 localPosition = default) where T : Component =>
            Obj(name, parent, localPosition).AddComponent<T>();

        /// <summary>A prefab: kept out of the scene, only copied by Instantiate.</summary>
        public static GameObject Prefab(string name, bool ui = false) =>
            Engine.MakeAsset(ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name));

        public static BoxCollider Box(string name, Transform parent, Vector3 localPosition, Vector3 size, int layer, bool trigger = false)
        {
            var c = Add<BoxCollider>(name, parent, localPosition);
            c.size = size;
            c.isTrigger = trigger;
            c.gameObject.layer = layer;
            return c;
        }

        /// <summary>A silent clip: the placeholder for sounds and music.</summary>
        public static AudioClip Blank(string name, float seconds = 0.1f) => AudioClip.Create(name, Mathf.Max(1, (int)(seconds * 8000)), 1, 8000, false);

        /// <summary>A blank 1x1 picture: the placeholder for art.</summary>
        public static Sprite Art(string name)
        {
            var t = new Texture2D(1, 1) { name = name };
            return Sprite.Create(t, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        }

        // ---- UI ----

        public static GameObject UI(string name, Transform parent)
        {
            var g = new GameObject(name, typeof(RectTransform));
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        public static Text Text(string name, Transform parent, string text)
        {
            var t = UI(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent) => UI(name, parent).AddComponent<Image>();

        /// <summary>A button with its label (a child Text named NAME Text) and its place in the
        /// controller navigation.</summary>
        public static Button Button(string name, Transform parent, string label, params UnityAction[] onClick)
        {
            var g = UI(name, parent);
            g.AddComponent<Image>();
            var b = g.AddComponent<Button>();
            Nav(g);
            Text(name + " Text", g.transform, label);
            foreach (UnityAction a in onClick) b.onClick.AddListener(a);
            return b;
        }

        public static Toggle Toggle(string name, Transform parent, string label, bool on)
        {
            var g = UI(name, parent);
            var t = g.AddComponent<Toggle>();
            t.isOn = on;
            Nav(g);
            Text(name + " Text", g.transform, label);
            return t;
        }

        public static Slider Slider(string name, Transform parent, float min, float max, bool whole, float value)
        {
            var g = UI(name, parent);
            var s = g.AddComponent<Slider>();
            s.wholeNumbers = whole;
            s.maxValue = max;
            s.minValue = min;
            s.value = value;
            Nav(g);
            return s;
        }

        public static Dropdown Dropdown(string name, Transform parent, params string[] options)
        {
            var g = UI(name, parent);
            var d = g.AddComponent<Dropdown>();
            d.captionText = Text(name + " Label", g.transform, "");
            d.AddOptions(new System.Collections.Generic.List<string>(options));
            Nav(g);
            return d;
        }

        /// <summary>A scroll view: ScrollRect, Viewport, then Content with a GridLayoutGroup, as
        /// the menus' lists expect (the ScrollRect two levels above the grid).</summary>
        public static Transform ScrollList(string name, Transform parent, bool vertical)
        {
            var s = UI(name, parent).AddComponent<ScrollRect>();
            var bar = UI(name + " Scrollbar", s.transform).AddComponent<Scrollbar>();
            if (vertical) { s.verticalScrollbar = bar; bar.value = 1; }
            else s.horizontalScrollbar = bar;
            var viewport = UI("Viewport", s.transform);
            var content = UI("Content", viewport.transform);
            content.AddComponent<GridLayoutGroup>();
            s.content = (RectTransform)content.transform;
            return content.transform;
        }

        public static RectTransform Rect(Component c) => c.GetComponent<RectTransform>();

        /// <summary>A place in the controller navigation; every direction stays on the control
        /// until it is linked.</summary>
        public static ControllerCursorMove Nav(GameObject g)
        {
            var m = g.AddComponent<ControllerCursorMove>();
            var self = (RectTransform)g.transform;
            m.up = m.down = m.left = m.right = self;
            return m;
        }

        /// <summary>Sets where the controller cursor goes from this control (null: it stays).</summary>
        public static void Link(Component c, Component up, Component down, Component left, Component right)
        {
            var m = c.GetComponent<ControllerCursorMove>();
            if (up) m.up = Rect(up);
            if (down) m.down = Rect(down);
            if (left) m.left = Rect(left);
            if (right) m.right = Rect(right);
        }

        /// <summary>Links the controls in a column: each one's up and down are its neighbours.</summary>
        public static void Column(params Component[] controls)
        {
            for (int i = 0; i < controls.Length; i++)
            {
                var m = controls[i].GetComponent<ControllerCursorMove>();
                if (i > 0) m.up = Rect(controls[i - 1]);
                if (i < controls.Length - 1) m.down = Rect(controls[i + 1]);
            }
        }

        /// <summary>Links the controls in a row: each one's left and right are its neighbours.</summary>
        public static void Row(params Component[] controls)
        {
            for (int i = 0; i < controls.Length; i++)
            {
                var m = controls[i].GetComponent<ControllerCursorMove>();
                if (i > 0) m.left = Rect(controls[i - 1]);
                if (i < controls.Length - 1) m.right = Rect(controls[i + 1]);
            }
        }

        /// <summary>A MenuControllerInput for a panel: the controls it starts on and Back's button.</summary>
        public static MenuControllerInput ControllerInput(GameObject panel, Button back, params Component[] controls)
        {
            var m = panel.AddComponent<MenuControllerInput>();
            m.backButton = back;
            foreach (Component c in controls) m.uiObjects.Add(c.GetComponent<ControllerCursorMove>());
            return m;
        }
    }
}
