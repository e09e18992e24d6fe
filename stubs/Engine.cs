// Stand-in for the Unity engine (not Unity's code): the frame loop, scenes, time, logging and saved
// settings. Engine is the host's handle: it registers scenes, runs frames and keeps prefabs out of the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static int frameCount;
        static double clock;
        static bool building;

        public static IReadOnlyList<GameObject> Objects => objects;
        public static string sceneName { get; private set; }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) DestroyNow(g);
            scenes.Clear();
            doomed.Clear();
            frameCount = 0;
            clock = 0;
            Time.time = 0f;
            Time.timeScale = 1f;
            Application.quitting = false;
            Input.Reset();
            AudioListener.volume = 1f;
        }

        /// <summary>Scenes take build indices in the order they are added.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Takes a built object and its children out of the scene: it gets no messages and no Find sees it.</summary>
        public static void Prefab(GameObject go)
        {
            objects.Remove(go);
            foreach (var child in go.transform.children) Prefab(child.gameObject);
        }

        /// <summary>One frame of 0.02 s times Time.timeScale.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            clock += Time.deltaTime;
            Time.time = (float)clock;
            if (Time.timeScale > 0f)
            {
                Physics2D.Step();
                // Exactly one FixedUpdate runs per frame here, with deltaTime equal to the fixed
                // step, unlike Unity, where frame length varies and a frame may run zero or
                // several FixedUpdates.
                Broadcast("FixedUpdate");
            }
            Broadcast("Update");
            foreach (var mb in Live<MonoBehaviour>()) mb.StepCoroutines();
            foreach (var animator in Live<Animator>()) animator.FireEvents();
            Broadcast("LateUpdate");
            foreach (var d in doomed.ToArray())
                if (d.due <= Time.time && doomed.Remove(d)) DestroyNow(d.obj);
            Input.EndFrame();
        }

        internal static List<T> Live<T>() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        static void Broadcast(string method)
        {
            foreach (var mb in Live<MonoBehaviour>())
            {
                if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                Awake(mb);
                if (!mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
                if (!mb.destroyed) Call(mb, method);
            }
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            // Only Awake is sent: no OnEnable follows, unlike Unity, which calls OnEnable right
            // after Awake for an enabled script.
            Call(mb, "Awake");
        }

        internal static void AwakeAdded(Component c)
        {
            if (!building && c is MonoBehaviour mb && objects.Contains(c.gameObject) && c.gameObject.activeInHierarchy) Awake(mb);
        }

        /// <summary>Calls a script's method by name, private ones included; false when it has none that fits.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            var key = (mb.GetType(), name);
            if (!methods.TryGetValue(key, out var found))
                methods[key] = found = mb.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name).ToArray();
            foreach (var m in found)
            {
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg))
                    args = new[] { arg };
                else if (ps.Length != 0 || arg != null)
                    continue;
                try { m.Invoke(mb, args); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                return true;
            }
            return false;
        }

        internal static void Load(int index, object asked)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError($"Scene '{asked}' couldn't be loaded: it is not registered");
                return;
            }
            foreach (var g in objects.ToArray()) DestroyNow(g);
            doomed.Clear();
            sceneName = scenes[index].name;
            Console.WriteLine($"Loaded scene {sceneName}");
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            foreach (var g in objects.ToArray())
                foreach (var c in g.components.ToArray())
                    AwakeAdded(c);
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        internal static void Destroy(Object obj, float t) => doomed.Add((obj, Time.time + t));

        static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // No OnDisable or OnDestroy is sent to the scripts here, unlike Unity.
            obj.destroyed = true;
            if (obj is GameObject g)
            {
                foreach (var c in g.components) c.destroyed = true;
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                g.transform.parent = null;
                objects.Remove(g);
            }
            else if (obj is Component c)
                c.gameObject.components.Remove(c);
        }

        /// <summary>
        /// Copies an object with its children and components; a field that points inside the original
        /// points at the copy. The copy joins the scene and wakes at once.
        /// </summary>
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Clone(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in map.Values.OfType<Component>().ToArray()) AwakeAdded(c);
            return copy;
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            g.SetActive(source.activeSelf);
            g.transform.parent = parent;
            g.transform.localPosition = source.transform.localPosition;
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in source.transform.children) Clone(child.gameObject, g.transform, map);
            return g;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy)) return copy;
            if (value is Object[] array)
            {
                var result = (Object[])array.Clone();
                for (int i = 0; i < result.Length; i++) result[i] = (Object)Remap(array[i], map);
                return result;
            }
            return value;
        }
    }

    public static class Application
    {
        public static bool quitting { get; internal set; }
        public static void Quit() => quitting = true;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Kept as key=value lines in a file that a later run reads back.</summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, float> values;

        /// <summary>Setting it forgets the values read so far, as a new run would.</summary>
        public static string path { get => file; set { file = value; values = null; } }

        static Dictionary<string, float> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
            : new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value;
        /// <summary>
        /// Values reach the file only through Save here; Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void Save() =>
            File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The new scene is built before this call returns, unlike Unity, where LoadScene finishes
        /// in the next frame. The caller's remaining code therefore runs after the old objects are
        /// already destroyed.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.Load(Engine.SceneIndex(sceneName), sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex, sceneBuildIndex);
    }
}
