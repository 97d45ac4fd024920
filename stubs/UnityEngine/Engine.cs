// Stand-in for the Unity engine's player loop: the life cycle (Awake, OnEnable, Start,
// FixedUpdate, Update, coroutines, OnDisable, OnDestroy, OnApplicationPause), Instantiate's
// cloning, Destroy at the end of the frame and scene loading. Engine itself is the host's side:
// the program that plays the engine's part registers scenes and runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<AudioSource> sources = new List<AudioSource>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool deferring;
        static int pendingScene = -1;
        static float fixedAccumulator;

        /// <summary>Index of the loaded scene.</summary>
        public static int activeScene { get; private set; } = -1;
        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested { get; internal set; }
        /// <summary>Every exception a callback threw, in order; each is also logged.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        /// <summary>Every address given to Application.OpenURL.</summary>
        public static readonly List<string> openedUrls = new List<string>();
        /// <summary>Where Debug writes (standard error unless the host says otherwise).</summary>
        public static TextWriter log = Console.Error;
        /// <summary>Names of the layers, index = layer number.</summary>
        public static readonly string[] layers = new string[32];

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>Forgets every object, scene, input and setting (a fresh engine).</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) Kill(g);
            objects.Clear(); behaviours.Clear(); colliders.Clear(); sources.Clear();
            pendingDestroy.Clear(); coroutines.Clear(); scenes.Clear(); exceptions.Clear(); openedUrls.Clear();
            Array.Clear(layers);
            pendingScene = -1; activeScene = -1; fixedAccumulator = 0; quitRequested = false; deferring = false;
            Time.timeScale = 1; Time.time = 0; Time.frameCount = 0; Time.deltaTime = 0;
            Input.Clear();
            PlayerPrefs.Unload();
            Physics.Clear();
        }

        /// <summary>Loads a scene at once (the first scene of the program).</summary>
        public static void LoadScene(int index)
        {
            pendingScene = index;
            LoadPending();
        }

        /// <summary>Runs frames of the given length until the seconds have passed or the game quits.</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            int n = Mathf.Max(1, Mathf.RoundToInt(seconds / frame));
            for (int i = 0; i < n && !quitRequested; i++) Frame(frame);
        }

        /// <summary>One frame: audio time, Start, fixed steps with triggers, Update, coroutines,
        /// then the frame's destroys and a requested scene load.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            foreach (AudioSource s in sources.ToArray()) s.Advance(dt);
            RunStarts();
            fixedAccumulator += dt * Time.timeScale;
            // Nothing caps the fixed steps here: a 1-second frame runs 50 FixedUpdates at the
            // default 0.02, where Unity stops at its maximum delta time (a third of a second by
            // default).
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Triggers();
                RunStarts();
            }
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Send("Update");
            StepCoroutines();
            Input.EndFrame();
            FlushDestroys();
            LoadPending();
            // PlayerPrefs are saved after every frame here; Unity writes them to disk only when
            // the application quits or a script calls Save.
            PlayerPrefs.Save();
            Time.frameCount++;
        }

        /// <summary>Tells every active script that the application lost (true) or got back focus.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && mb.started) Call(mb, "OnApplicationPause", paused);
        }

        /// <summary>Takes a GameObject and its children out of the scene as a prefab: never
        /// updated or found, kept across scenes, only copied by Instantiate.</summary>
        public static GameObject MakeAsset(GameObject g)
        {
            g.asset = true;
            objects.Remove(g);
            foreach (Component c in g.components)
            {
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
                if (c is Collider col) colliders.Remove(col);
                if (c is AudioSource s) sources.Remove(s);
            }
            foreach (Transform k in g.tr.kids) MakeAsset(k.go);
            return g;
        }

        internal static void Register(GameObject g) => objects.Add(g);
        internal static void Register(Component c)
        {
            if (c.go.asset) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider col) colliders.Add(col);
            if (c is AudioSource s) sources.Add(s);
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.activeInHierarchy;

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m is not null) break;
            }
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message method by name; an exception it throws is logged and the
        /// frame goes on.</summary>
        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m is null) return;
            try
            {
                object[] a = m.GetParameters().Length == 0 ? null : args;
                object r = m.Invoke(mb, a);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Live(mb)) Call(mb, message);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || !mb.awoken || !Live(mb)) continue;
                    mb.started = true;
                    any = true;
                    Call(mb, "Start");
                }
                if (!any) return;
            }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { coroutines.Remove(c); continue; }
                try
                {
                    if (!c.routine.MoveNext()) coroutines.Remove(c);
                }
                catch (Exception e) { coroutines.Remove(c); Debug.LogException(e); }
            }
        }

        /// <summary>The object became active in the hierarchy: Awake and OnEnable down the tree.</summary>
        internal static void Activate(GameObject g)
        {
            if (deferring || g.asset || g.destroyed) return;
            foreach (Component c in g.components.ToArray())
            {
                if (c is AudioSource s && s.playOnAwake && s.enabled) s.Play();
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (Transform k in g.tr.kids.ToArray())
                if (k.go.activeSelfField) Activate(k.go);
        }

        /// <summary>Awake once, then OnEnable, for a script on an active object.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (deferring || mb.go.asset || mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.onEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject g)
        {
            if (g.asset) return;
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            foreach (Transform k in g.tr.kids.ToArray()) Deactivate(k.go);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (deferring || mb.go is null || mb.go.asset || !mb.awoken || !mb.go.activeInHierarchy) return;
            if (mb.enabled && !mb.onEnabled) { mb.onEnabled = true; Call(mb, "OnEnable"); }
            else if (!mb.enabled && mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
        }

        static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    if (o.destroyed) continue;
                    // A Transform passed to Destroy is skipped without a word; Unity logs an error
                    // that destroying the transform is not permitted.
                    if (o is GameObject g) DestroyNow(g);
                    else if (o is Component c && c is not Transform) DestroyComponent(c);
                }
            }
        }

        static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) Deactivate(g);
            SendDestroy(g);
            g.tr.par?.kids.Remove(g.tr);
            g.tr.par = null;
            Kill(g);
        }

        static void SendDestroy(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
            foreach (Transform k in g.tr.kids.ToArray()) SendDestroy(k.go);
        }

        static void Kill(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (Component c in g.components)
            {
                c.destroyed = true;
                Unregister(c);
            }
            foreach (Transform k in g.tr.kids.ToArray()) Kill(k.go);
        }

        static void Unregister(Component c)
        {
            if (c is MonoBehaviour mb) { behaviours.Remove(mb); coroutines.RemoveAll(x => x.owner == mb); }
            if (c is Collider col) colliders.Remove(col);
            if (c is AudioSource s) sources.Remove(s);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.go.components.Remove(c);
            c.destroyed = true;
            Unregister(c);
        }

        internal static void RequestScene(int index) => pendingScene = index;
        internal static int RequestedScene => pendingScene;

        static void LoadPending()
        {
            if (pendingScene < 0) return;
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.tr.par is null && !g.persistent) DestroyNow(g);
            coroutines.RemoveAll(c => c.owner.destroyed);
            // The old scene is already gone and activeScene already names the new index before the
            // scene is known to exist; Unity only logs the error for an unknown index and keeps
            // the current scene.
            activeScene = index;
            if (!scenes.TryGetValue(index, out Action build))
            {
                Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            deferring = true;
            try { build(); }
            finally { deferring = false; }
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.tr.par is null && g.activeSelfField) Activate(g);
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? ((Component)(Object)original).go;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject copy = CloneTree(src, null, map, pairs);
            copy.objName = src.objName + "(Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                if (from is Transform ft) ((Transform)to).CopyFrom(ft);
                else CopyFields(from, to, map);
            }
            if (parent is not null)
            {
                copy.tr.par = parent;
                parent.kids.Add(copy.tr);
                if (parent.go.asset) MakeAsset(copy);
            }
            if (position.HasValue) copy.tr.position = position.Value;
            if (rotation.HasValue) copy.tr.rotation = rotation.Value;
            if (copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            bool rect = src.tr is RectTransform;
            var g = new GameObject(src.objName, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            g.tag = src.tag;
            g.layer = src.layer;
            g.activeSelfField = src.activeSelfField;
            map[src] = g;
            map[src.tr] = g.tr;
            pairs.Add((src.tr, g.tr));
            if (parent is not null) { g.tr.par = parent; parent.kids.Add(g.tr); }
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.go = g;
                g.components.Add(n);
                Register(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform k in src.tr.kids) CloneTree(k.go, g.tr, map, pairs);
            return g;
        }

        static bool EngineType(Type t) => t.Namespace is not null && t.Namespace.StartsWith("UnityEngine");

        /// <summary>Copies what the engine would serialize: every field of its own components,
        /// and the public or [SerializeField] fields of scripts. References to objects inside the
        /// copied tree point at their copies.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (Type t = from.GetType(); t is not null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = EngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() is null) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string: return v;
                case Array a:
                {
                    var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
                    return n;
                }
                case Delegate d:
                {
                    if (d.Target is Object target && map.TryGetValue(target, out Object mt))
                        return Delegate.CreateDelegate(d.GetType(), mt, d.Method);
                    // Unity serializes no plain C# delegate, so its clone keeps the value its own
                    // initializer gave; here the delegate is carried over, rebound to the copy
                    // when its target object was copied.
                    return d;
                }
            }
            Type t = v.GetType();
            // A struct is returned as it is, so Object references inside it still point at the
            // originals; Unity remaps those too when they point inside the copied tree.
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(Copy(e, map));
                return list;
            }
            if (EngineType(t) || t.IsSerializable)
            {
                object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                // Every field of the nested object is copied, private and [NonSerialized] ones
                // too; Unity copies only the fields it serializes.
                for (Type bt = t; bt is not null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(n, Copy(f.GetValue(v), map));
                return n;
            }
            // Any other class, such as a Dictionary or a type without [Serializable], is shared
            // with the original here; Unity does not serialize it, so its clone keeps what its own
            // initializer made.
            return v;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.log.WriteLine("[log] " + message);
        public static void LogError(object message) => Engine.log.WriteLine("[error] " + message);
        public static void LogException(Exception e)
        {
            Engine.exceptions.Add(e);
            Engine.log.WriteLine("[exception] " + e);
        }
        /// <summary>
        /// Draws nothing; Unity draws the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class Application
    {
        public static string dataPath { get; set; } = ".";
        /// <summary>
        /// Both paths are settable and default to the working directory; in Unity they are
        /// read-only folders the engine picks per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = ".";
        /// <summary>
        /// Fixed at false; Unity gives true when running inside the editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// Only sets quitRequested, which ends Engine.Run; no OnApplicationQuit is sent and frames
        /// can still be run, whereas Unity closes the player.
        /// </summary>
        public static void Quit() => Engine.quitRequested = true;
        public static void OpenURL(string url)
        {
            Engine.openedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads the scene after the current frame, as the engine does.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
    }
}
