// Stand-in for the Unity engine (not Unity's code): 2D physics, animation, audio, camera, input and
// the editor attributes, written from what the game's scripts and the console host call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public bool isKinematic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual float extent => 0f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float extent => radius;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() => Engine.Live<Collider2D>().Where(c => c.enabled).ToList();

        static bool Touch(Collider2D c, Vector2 point, float radius) =>
            Vector2.Distance(c.transform.position, point) <= radius + c.extent;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Colliders().Where(c => Touch(c, point, radius)).ToArray();

        /// <summary>Moves every body by its velocity, then sends OnTriggerEnter2D for each trigger that starts to touch.</summary>
        internal static void Step()
        {
            foreach (var body in Engine.Live<Rigidbody2D>())
                body.transform.position += (Vector3)(body.linearVelocity * Time.fixedDeltaTime);
            var colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Any two enabled colliders on different objects count once one is a trigger,
                    // with or without a Rigidbody2D, unlike Unity, which needs a Rigidbody2D on
                    // one of them. Two solid colliders just pass through each other with no
                    // message, where Unity would push them apart and call OnCollisionEnter2D.
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Touch(a, b.transform.position, b.extent)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    a.gameObject.SendTrigger(b);
                    b.gameObject.SendTrigger(a);
                }
            // Only entering is reported: a pair that stops touching drops out silently, where
            // Unity would call OnTriggerExit2D.
            touching = now;
        }

        static void SendTrigger(this GameObject g, Collider2D other)
        {
            foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) Engine.Call(mb, "OnTriggerEnter2D", other);
        }
    }

    /// <summary>
    /// Keeps its parameters for the host to read; AddEvent ties a method to a trigger, called that many
    /// seconds after the trigger is set, as a clip's animation event would be.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, float> values = new Dictionary<string, float>();
        [NonSerialized] readonly List<(float due, string method)> pending = new List<(float, string)>();
        readonly List<(string trigger, string method, float delay)> events = new List<(string, string, float)>();

        public void SetTrigger(string name)
        {
            // A trigger stays set here, since nothing clears it, whereas Unity resets a trigger
            // once a transition consumes it.
            values[name] = 1f;
            foreach (var e in events)
                if (e.trigger == name) pending.Add((Time.time + e.delay, e.method));
        }

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetBool(string name, bool value) => values[name] = value ? 1f : 0f;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) ? v : 0f;
        /// <summary>Also true for a trigger that has been set.</summary>
        public bool GetBool(string name) => GetFloat(name) != 0f;
        public void AddEvent(string trigger, string method, float delay) => events.Add((trigger, method, delay));

        internal void FireEvents()
        {
            if (!enabled) return;
            foreach (var p in pending.ToArray())
                if (p.due <= Time.time && pending.Remove(p)) gameObject.SendMessage(p.method);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>No sound device: what plays is state that the host can show.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] float startedAt = float.NaN;
        [NonSerialized] readonly List<(AudioClip clip, float end)> shots = new List<(AudioClip, float)>();

        public void Play() => startedAt = Time.time;
        public void PlayOneShot(AudioClip sound) => shots.Add((sound, Time.time + sound.length));
        public bool isPlaying => clip != null && !float.IsNaN(startedAt) && (loop || Time.time < startedAt + clip.length);

        public IEnumerable<AudioClip> playing =>
            (isPlaying ? new[] { clip } : new AudioClip[0]).Concat(shots.Where(s => Time.time < s.end).Select(s => s.clip));

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(go, clip.length);
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize / (Screen.height / 2f);
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                               c.y + (position.y - Screen.height / 2f) * unitsPerPixel, c.z + position.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum KeyCode { None, Return, Escape, Space }

    /// <summary>Read from state that the host sets; a press lasts one frame.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// An axis never set reads 0 here, unlike Unity, which throws an ArgumentException for an
        /// axis missing from the Input Manager.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);
        public static bool anyKeyDown => keys.Count + buttons.Count > 0;

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void PressMouseButton(int button) => buttons.Add(button);

        internal static void EndFrame()
        {
            keys.Clear();
            buttons.Clear();
        }

        internal static void Reset()
        {
            axes.Clear();
            EndFrame();
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public struct LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "Player", "Water", "UI", "PlayerRolling" };
        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }

    /// <summary>Editor only: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class TextAreaAttribute : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The value stays between minValue and maxValue; listeners hear each change.</summary>
    public class Slider : Behaviour
    {
        float min, max = 1f, current;
        public bool interactable { get; set; } = true;
        [field: NonSerialized] public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public float value { get => current; set => Set(value); }

        void Set(float v)
        {
            v = Mathf.Clamp(v, min, max);
            if (v == current) return;
            current = v;
            onValueChanged.Invoke(v);
        }

        public class SliderEvent
        {
            readonly List<Action<float>> listeners = new List<Action<float>>();
            public void AddListener(Action<float> call) => listeners.Add(call);
            internal void Invoke(float v) { foreach (var l in listeners.ToArray()) l(v); }
        }
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }
}
