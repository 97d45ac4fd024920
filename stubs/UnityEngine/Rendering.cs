// Stand-in for the Unity engine's drawing side, as plain data: Camera (with its projection to the
// screen), Renderer and Material, LineRenderer, Texture2D, Sprite, and an Animator that remembers
// what it is told. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.go.tag == "MainCamera" && c.enabled) return c;
                return null;
            }
        }

        /// <summary>Perspective projection: pixels from the bottom left, z = depth in front.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Transform t = go.tr;
            Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
            float f = Screen.height * 0.5f / Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Math.Abs(l.z) < 1e-4f ? 1e-4f : l.z;
            return new Vector3(Screen.width * 0.5f + l.x * f / z, Screen.height * 0.5f + l.y * f / z, l.z);
        }
    }

    public class Material : Object
    {
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Behaviour
    {
        [NonSerialized] Material own;
        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material => own ??= new Material();
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = Array.Empty<Vector3>();
        public float widthMultiplier = 1f;
        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class Animator : Behaviour
    {
        [NonSerialized] public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>The last state it was told to play.</summary>
        [NonSerialized] public string playing = "";
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Play(string stateName) => playing = stateName;
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public byte[] raw = Array.Empty<byte>();
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height;
        }
        public void LoadRawTextureData(byte[] data) => raw = (byte[])data.Clone();
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, objName = texture?.name ?? "" };
    }
}
