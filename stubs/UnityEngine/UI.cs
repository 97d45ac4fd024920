// Stand-in for UnityEngine.UI: the widgets as plain data with their events (no drawing, no layout).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float min, max = 1, v;
        bool whole;
        public float minValue { get => min; set { min = value; this.value = v; } }
        public float maxValue { get => max; set { max = value; this.value = v; } }
        public bool wholeNumbers { get => whole; set { whole = value; this.value = v; } }
        /// <summary>Clamped to min..max and rounded for whole numbers; a change is announced.</summary>
        public float value
        {
            get => v;
            set
            {
                float n = Mathf.Clamp(value, min, max);
                if (whole) n = Mathf.Round(n);
                if (n == v) return;
                v = n;
                onValueChanged.Invoke(n);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        float v;
        public float value
        {
            get => v;
            set { float n = Mathf.Clamp01(value); if (n == v) return; v = n; onValueChanged.Invoke(n); }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int v;
        [NonSerialized] bool shown;

        public bool expanded => shown;
        /// <summary>Kept within the options; a change is announced.</summary>
        public int value
        {
            get => v;
            set
            {
                int n = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (n == v) return;
                v = n;
                RefreshShownValue();
                onValueChanged.Invoke(n);
            }
        }
        public void SetValueWithoutNotify(int value) { v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); v = 0; RefreshShownValue(); }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
        public void Show() => shown = true;
        public void Hide() => shown = false;
        public void RefreshShownValue()
        {
            if (captionText) captionText.text = v < options.Count ? options[v].text : "";
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Scrollbar horizontalScrollbar;
        public Scrollbar verticalScrollbar;
        float h;
        /// <summary>
        /// The getter reads the scrollbar, or else the value stored last. Unity works the position
        /// out from the content and viewport bounds.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get => horizontalScrollbar ? horizontalScrollbar.value : h;
            set { h = Mathf.Clamp01(value); if (horizontalScrollbar) horizontalScrollbar.value = h; }
        }
    }

    public class GridLayoutGroup : MonoBehaviour { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>
        /// This does nothing here. Unity runs the pending layout and mesh updates of every canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}
