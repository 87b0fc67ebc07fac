// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement, UnityEngine.Events).
// It is not Unity: it holds only the types and members that src/ and the console host call, and runs the
// scripts the way the engine does, with a plain frame loop, coroutines and box physics. As in Unity, PlayerPrefs,
// scene loads, SetActive and UI text throw when called off the main thread. What a player would see or hear
// from the device (a sound, a vibration, an Android call) is one line on the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

#pragma warning disable 660, 661 // == and != follow the engine: a destroyed object equals null.

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        public static void DestroyImmediate(Object obj) => Engine.Kill(obj);

        /// <summary>
        /// This casts the target to GameObject, so passing a component throws here; Unity also
        /// accepts a component and keeps the object it is on.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>
        /// Clones the object with its components; a field that points at one of the original's own
        /// components points at the clone's.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            // Only the original's own components are copied; child objects are not, and the clone
            // starts active whatever the original's state. Unity copies the whole hierarchy and
            // keeps activeSelf. Awake runs at the next frame's start here, not inside Instantiate.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.position = position;
            foreach (var c in original.components.Skip(1))
            {
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (var c in copy.components.Skip(1))
                foreach (var f in c.GetType().GetFields(Engine.All))
                {
                    var own = f.GetValue(c) is Component field ? original.components.IndexOf(field) : -1;
                    if (own >= 0) f.SetValue(c, copy.components[own]);
                }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool isStatic;
        internal bool active = true, kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this, name = name });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is called, unlike in Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            Engine.MainThreadOnly("SetActive");
            active = value;
        }

        /// <summary>
        /// The new component's Awake waits for the next frame's start or the next scene load,
        /// whereas Unity runs it during AddComponent on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        /// <summary>
        /// This is a plain field: assigning it keeps localPosition, so the world position shifts.
        /// Unity's parent setter keeps the world position instead.
        /// </summary>
        public Transform parent;
        public Vector3 localPosition, eulerAngles;

        public Vector3 position
        {
            // The world position is the sum of local offsets up the chain; the parent's rotation
            // and scale, which Unity applies, are ignored.
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => eulerAngles += new Vector3(xAngle, yAngle, zAngle);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine at once up to its first yield.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Advance(new Routine { owner = this, body = routine });

        public void StartCoroutine(string methodName, object value = null)
        {
            var method = GetType().GetMethod(methodName, Engine.All);
            var parameters = method.GetParameters();
            StartCoroutine((IEnumerator)method.Invoke(this, parameters.Length == 0 ? null : new[] { value ?? parameters[0].DefaultValue }));
        }

        public void StopAllCoroutines()
        {
            foreach (var r in Engine.routines.Where(r => ReferenceEquals(r.owner, this))) r.stopped = true;
        }
    }

    class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public Func<bool> ready;
        public int frame;
        public bool stopped;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    /// <summary>
    /// The stand-in's frame loop, for the host: each frame is 0.02 s with one physics step. Scenes are
    /// the host's builders, by build index.
    /// </summary>
    public static class Engine
    {
        public const float Step = 0.02f;
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static Action[] scenes;
        internal static int scene, nextScene = -1;
        internal static float realTime;

        /// <summary>Set on a thread of the device's own, such as the ad SDK's, where the engine calls below throw.</summary>
        [ThreadStatic] internal static bool OffMainThread;

        internal static void MainThreadOnly(string call)
        {
            if (OffMainThread) throw new UnityException(call + " can only be called from the main thread.");
        }

        /// <summary>Loads scene 0 of the given builders.</summary>
        public static void Start(params Action[] sceneBuilders)
        {
            scenes = sceneBuilders;
            Load(0);
        }

        /// <summary>Destroys every object and clears time, input and PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (var o in objects.ToList()) Kill(o);
            doomed.Clear();
            routines.Clear();
            contacts.Clear();
            Time.time = realTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            scene = 0;
            nextScene = -1;
            PlayerPrefs.DeleteAll();
        }

        /// <summary>One frame, with the touch or key the player gives for it.</summary>
        public static void Frame(Touch? touch = null, KeyCode? key = null)
        {
            if (touch != null) Input.touches.Add(touch.Value);
            if (key != null) Input.keys.Add(key.Value);
            Awaken();
            foreach (var b in Live()) if (b.enabled && !b.started && !b.destroyed) { b.started = true; Call(b, "Start"); }
            if (Time.timeScale > 0)
            {
                // There is exactly one FixedUpdate and physics step per frame of 0.02 s. Unity
                // runs as many fixed steps as the elapsed time calls for, which may be none or
                // several.
                foreach (var b in Live()) if (b.enabled && b.started && !b.destroyed) Call(b, "FixedUpdate");
                Physics();
            }
            foreach (var b in Live()) if (b.enabled && b.started && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
            foreach (var r in routines.ToList())
                if (!r.stopped && r.owner.destroyed) r.stopped = true;
                else if (!r.stopped && r.frame < Time.frameCount && r.ready()) Advance(r);
            routines.RemoveAll(r => r.stopped);
            Time.time += Step * Time.timeScale;
            realTime += Step;
            Time.frameCount++;
            foreach (var o in doomed.ToList()) Kill(o);
            doomed.Clear();
            if (nextScene >= 0) Load(nextScene);
            Input.touches.Clear();
            Input.keys.Clear();
        }

        /// <summary>Makes the object an asset: it takes no part in frames or physics.</summary>
        public static GameObject Prefab(GameObject o)
        {
            objects.Remove(o);
            return o;
        }

        public static void Run(float seconds)
        {
            for (var n = (int)Math.Round(seconds / Step); n > 0; n--) Frame();
        }

        /// <summary>
        /// Presses a button as the event system would: only while its object is active with its parents,
        /// the Button is enabled, and its Image, where it has one, is enabled with raycastTarget on.
        /// </summary>
        public static bool Press(string name)
        {
            var button = UnityEngine.Object.FindObjectsOfType<UI.Button>().FirstOrDefault(b => b.name == name && Up(b));
            button?.onClick.Invoke();
            return button is object;
        }

        public static bool Up(UI.Button b) =>
            b.enabled && b.gameObject.activeInHierarchy && (!(b.gameObject.GetComponent<UI.Image>() is UI.Image i) || i.enabled && i.raycastTarget);

        internal static void Advance(Routine r)
        {
            if (!routines.Contains(r)) routines.Add(r);
            if (r.body.MoveNext() && !r.stopped)
            {
                float time = Time.time, real = realTime;
                r.frame = Time.frameCount;
                r.ready = r.body.Current is WaitForSeconds w ? () => Time.time >= time + w.seconds - 0.001f
                    : r.body.Current is WaitForSecondsRealtime v ? () => realTime >= real + v.seconds - 0.001f
                    : (Func<bool>)(() => true);
            }
            else r.stopped = true;
        }

        internal static void Kill(Object o)
        {
            if (o.destroyed) return;
            o.destroyed = true;
            if (!(o is GameObject g)) return;
            objects.Remove(g);
            foreach (var c in g.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
            }
            foreach (var child in objects.Where(c => ReferenceEquals(c.transform.parent, g.transform)).ToList()) Kill(child);
        }

        static void Load(int index)
        {
            nextScene = -1;
            foreach (var o in objects.Where(o => !Kept(o)).ToList()) Kill(o);
            scene = index;
            scenes[index]();
            Awaken();
        }

        static bool Kept(GameObject o) => o.kept || o.transform.parent is object && Kept(o.transform.parent.gameObject);

        static List<MonoBehaviour> Live() => UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().ToList();

        static void Awaken()
        {
            foreach (var b in Live()) if (!b.awoken && !b.destroyed) { b.awoken = true; Call(b, "Awake"); }
        }

        static void Call(MonoBehaviour b, string method, params object[] args) =>
            b.GetType().GetMethod(method, All)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);

        /// <summary>
        /// Moves each Rigidbody2D by its velocity, then sends OnCollisionEnter2D, or OnCollisionStay2D on
        /// later steps, to both objects of each overlapping pair in which one has a Rigidbody2D.
        /// </summary>
        static void Physics()
        {
            // Bodies move only by their velocity, with no gravity, drag or mass. A Rigidbody2D at
            // rest stays put, whereas a dynamic body in Unity falls under its default gravity
            // scale of 1.
            foreach (var rb in UnityEngine.Object.FindObjectsOfType<Rigidbody2D>())
                rb.transform.position += (Vector3)rb.velocity * (Step * Time.timeScale);
            var boxes = UnityEngine.Object.FindObjectsOfType<BoxCollider2D>();
            var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (var i = 0; i < boxes.Length; i++)
                for (var j = i + 1; j < boxes.Length; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    Vector3 p = a.transform.position, q = b.transform.position;
                    if (a.gameObject.GetComponent<Rigidbody2D>() is null && b.gameObject.GetComponent<Rigidbody2D>() is null) continue;
                    // Overlap is tested on axis-aligned boxes centred on the transforms, ignoring
                    // rotation. Overlapping bodies are not pushed apart and no OnCollisionExit2D
                    // is sent, though Unity does both.
                    if (Math.Abs(p.x - q.x) * 2 >= a.size.x + b.size.x || Math.Abs(p.y - q.y) * 2 >= a.size.y + b.size.y) continue;
                    touching.Add((a, b));
                    var message = contacts.Contains((a, b)) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
                    foreach (var s in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(s, message, new Collision2D { gameObject = b.gameObject });
                    foreach (var s in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(s, message, new Collision2D { gameObject = a.gameObject });
                }
            contacts = touching;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 zero => new Vector3(0, 0);

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);
    }

    public class SpaceAttribute : Attribute { }

    public static class Time
    {
        public static float time, timeScale = 1;
        public static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed portrait values; Unity reports the real screen or window size.
        /// </summary>
        public const int width = 1080, height = 1920;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape, RightArrow, LeftArrow }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>What the host gives for one frame.</summary>
    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class Application
    {
        public static bool isEditor;
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("device: vibrate");
    }

    /// <summary>Kept in memory for the run of the program.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
        public static string GetString(string key)
        {
            Engine.MainThreadOnly("GetString");
            return prefs.TryGetValue(key, out var value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Engine.MainThreadOnly("SetString");
            prefs[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Engine.MainThreadOnly("DeleteKey");
            prefs.Remove(key);
        }
        public static void DeleteAll() => prefs.Clear();
    }

    /// <summary>The Android device is not here: each call is reported.</summary>
    public class AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaObject(string className) => this.className = className;
        public void Call(string methodName, params object[] args) => Console.WriteLine($"android: {className}.{methodName}({string.Join(", ", args)})");
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Animator : Behaviour { }

    public class AudioSource : Behaviour
    {
        public void Play() => Console.WriteLine("sound: " + name);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class BoxCollider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.MainThreadOnly("LoadScene");
            Engine.nextScene = sceneBuildIndex;
        }

        public static Scene GetActiveScene()
        {
            Engine.MainThreadOnly("GetActiveScene");
            return new Scene { buildIndex = Engine.scene };
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        string shown;

        public string text
        {
            get => shown;
            set
            {
                Engine.MainThreadOnly("set_text");
                shown = value;
            }
        }
    }

    public class Image : Behaviour
    {
        public bool raycastTarget = true;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
