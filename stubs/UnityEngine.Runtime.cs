// Stand-in for Unity's run time (UnityEngine): coroutines and yield instructions, frame time,
// input fed by the host, Debug, Application, Screen, Camera, and the plain components that keep
// their state (sound, animation, particles, 2D colliders) but make no sound or picture. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines from a list that the host resumes each frame, each coroutine keeping a stack
    /// of nested enumerators and the instruction it last yielded. Time advances by Engine.FrameTime
    /// per frame, and Input holds the keys the host presses between frames. Logs go to the console,
    /// the screen size and mode are kept in PlayerPrefs, and the components only record what is set
    /// on them.
    /// </summary>
    public class YieldInstruction
    {
        /// <summary>Stand-in hook: the coroutine waits while this is true.</summary>
        internal virtual bool KeepWaiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        private readonly float _seconds;
        private float _until;

        public WaitForSeconds(float seconds) => _seconds = seconds;

        internal void Begin() => _until = Time.time + _seconds;

        internal override bool KeepWaiting => Time.time < _until - 1e-5f;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Resumed on the next frame along with the other coroutines, not after a physics step as in
    /// Unity, since nothing here treats it apart.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    internal sealed class WaitCondition : YieldInstruction
    {
        private readonly Func<bool> _done;

        public WaitCondition(Func<bool> done) => _done = done;

        internal override bool KeepWaiting => !_done();
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time) => _until = Time.realtimeSinceStartup + time;

        public override bool keepWaiting => Time.realtimeSinceStartup < _until - 1e-5f;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate) => _predicate = predicate;

        public override bool keepWaiting => _predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal int WaitFrame;
        internal bool Done;

        internal override bool KeepWaiting => !Done;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { Owner = owner };
            c.Stack.Push(routine);
            Running.Add(c);
            Step(c);
            return c;
        }

        public static void Stop(Coroutine c)
        {
            if (c != null)
            {
                c.Done = true;
                Running.Remove(c);
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in Running.Where(c => c.Owner == (object)owner).ToArray())
            {
                Stop(c);
            }
        }

        public static void Clear() => Running.Clear();

        /// <summary>Resumes the coroutines whose wait is over: end of frame ones, or all the others.</summary>
        public static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in Running.ToArray())
            {
                if (c.Done || (c.Waiting is WaitForEndOfFrame) != endOfFrame || c.WaitFrame == Time.frameCount && !endOfFrame)
                {
                    continue;
                }

                if (c.Waiting is YieldInstruction y && y.KeepWaiting)
                {
                    continue;
                }

                Step(c);
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.Done && c.Stack.Count > 0)
            {
                IEnumerator top = c.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(c);
                    return;
                }

                if (c.Done)
                {
                    return;
                }

                if (!more)
                {
                    c.Stack.Pop();
                    continue;
                }

                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }

                if ((current is Coroutine || current is WaitCondition) && !((YieldInstruction)current).KeepWaiting)
                {
                    continue;
                }

                (current as WaitForSeconds)?.Begin();

                c.Waiting = current;
                c.WaitFrame = Time.frameCount;
                return;
            }

            c.Done = true;
            Running.Remove(c);
        }
    }

    public class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        /// <summary>
        /// The sum of the frame times that Advance adds, not a wall clock as in Unity, so it moves
        /// only when frames are run.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        /// <summary>
        /// Each frame lasts exactly Engine.FrameTime, scaled by timeScale for deltaTime, where
        /// Unity measures the time that has passed.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        A = 97,
        B = 98,
        D = 100,
        E = 101,
        I = 105,
        L = 108,
        R = 114,
        S = 115,
        W = 119,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F7 = 288,
        RightShift = 303,
        LeftShift = 304,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    /// <summary>Keyboard and mouse state; the host presses and releases keys between frames.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();

        /// <summary>
        /// Settable so the host can move the pointer; in Unity this property is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool anyKey => Held.Count > 0;

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);

        /// <summary>Host: the key goes down before the next frame.</summary>
        public static void Press(KeyCode key)
        {
            if (Held.Add(key))
            {
                Down.Add(key);
            }
        }

        /// <summary>Host: the key goes up before the next frame.</summary>
        public static void Release(KeyCode key)
        {
            if (Held.Remove(key))
            {
                Up.Add(key);
            }
        }

        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
        }

        internal static void Reset()
        {
            Held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>True in a development build; the host sets it with --development.</summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) => Application.Write(LogType.Log, message?.ToString());

        public static void LogWarning(object message) => Application.Write(LogType.Warning, message?.ToString());

        public static void LogError(object message) => Application.Write(LogType.Error, message?.ToString());

        /// <summary>The exception and the first frame of the game's own code that it passed through.</summary>
        public static void LogException(Exception e)
        {
            string[] frames = (e.StackTrace ?? "").Split('\n').Select(f => f.Trim()).ToArray();
            string frame = frames.FirstOrDefault(f => !f.StartsWith("at System.") && !f.StartsWith("at UnityEngine.") && !f.StartsWith("at DG.")) ?? frames[0];
            Application.Write(LogType.Exception, $"{e.GetType().Name}: {e.Message}\n  {frame}");
        }

        /// <summary>
        /// Only logs a warning, where Unity pauses the editor.
        /// </summary>
        public static void Break() => Application.Write(LogType.Warning, "Debug.Break");
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Russian = 30,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public class Application
    {
        private static string _persistentDataPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath => AppContext.BaseDirectory;

        /// <summary>The host points this at a folder; PlayerPrefs live there.</summary>
        public static string persistentDataPath
        {
            get => _persistentDataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlvoRo");
            set
            {
                _persistentDataPath = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>
        /// Always true, and the language below is always English, whatever the window or system,
        /// where Unity reports the real focus and the system's language.
        /// </summary>
        public static bool isFocused => true;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>
        /// Stored only; the frame rate is not limited by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>True once Quit was called; the host ends its run.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Quit() => QuitRequested = true;

        internal static void Write(LogType type, string message)
        {
            // Listeners of logMessageReceived get an empty stack trace, where Unity passes the
            // stack trace.
            Console.WriteLine(type == LogType.Log ? message : $"[{type}] {message}");
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public sealed class Screen
    {
        private static readonly Resolution[] Available =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        // As Unity's player, a launch starts with the size and mode last set: they are kept in PlayerPrefs.
        public static int width => PlayerPrefs.GetInt("Screen.Width", 1920);

        public static int height => PlayerPrefs.GetInt("Screen.Height", 1080);

        public static bool fullScreen
        {
            get => PlayerPrefs.GetInt("Screen.FullScreen", 1) == 1;
            set => PlayerPrefs.SetInt("Screen.FullScreen", value ? 1 : 0);
        }

        /// <summary>
        /// A fixed list of three modes, not the display's own.
        /// </summary>
        public static Resolution[] resolutions => (Resolution[])Available.Clone();

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            PlayerPrefs.SetInt("Screen.Width", w);
            PlayerPrefs.SetInt("Screen.Height", h);
            fullScreen = fullscreen;
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        // A screen point maps to the world point with the same x and y: the canvas spans the screen.
        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(position.x, position.y, 0);

        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(position.x, position.y, 0);
    }

    public enum CursorMode
    {
        Auto = 0
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        private static CursorLockMode _lockState;

        public static Texture2D Current { get; private set; }

        /// <summary>Locking the cursor puts the pointer at the centre of the window, where unlocking leaves it.</summary>
        public static CursorLockMode lockState
        {
            get => _lockState;
            set
            {
                _lockState = value;
                if (value == CursorLockMode.Locked)
                {
                    Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
                }
            }
        }

        /// <summary>
        /// Only keeps the texture; the hotspot and mode are ignored and nothing is drawn.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Current = texture;
    }

    // Assets: blank stand-ins, which is what missing art is.
    public sealed class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip is one second long.
        /// </summary>
        public float length => 1f;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset()
        {
        }

        public TextAsset(string text) => this.text = text;

        public string text { get; private set; } = "";
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1;
        [SerializeField] private bool m_Loop;

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool isPlaying { get; private set; }
        public AudioClip LastPlayed { get; private set; }

        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop, where Unity clears it when a clip
        /// that does not loop ends.
        /// </summary>
        public void Play()
        {
            isPlaying = clip != null;
            LastPlayed = clip;
        }

        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        [SerializeField] private RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        public string State { get; private set; }

        public string LastTrigger { get; private set; }

        /// <summary>
        /// Sets the state at once, with no transitions; SetTrigger only records the last trigger
        /// name.
        /// </summary>
        public void Play(string stateName) => State = stateName;

        public void SetBool(string name, bool value) => _bools[name] = value;

        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;

        public void SetTrigger(string name) => LastTrigger = name;
    }

    public sealed class ParticleSystem : Component
    {
        private readonly float[] _rate = { 10f };
        private readonly Vector3[] _box = { Vector3.one };

        public bool isPlaying { get; private set; }

        public EmissionModule emission => new EmissionModule(_rate);

        public ShapeModule shape => new ShapeModule(_box);

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        /// <summary>
        /// Empty, and isPlaying stays true until Stop.
        /// </summary>
        public void Clear()
        {
        }

        public struct EmissionModule
        {
            private readonly float[] _rate;

            internal EmissionModule(float[] rate) => _rate = rate;

            public float rateOverTimeMultiplier
            {
                get => _rate[0];
                set => _rate[0] = value;
            }
        }

        public struct ShapeModule
        {
            private readonly Vector3[] _box;

            internal ShapeModule(Vector3[] box) => _box = box;

            public Vector3 box
            {
                get => _box[0];
                set => _box[0] = value;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>The collider covers its object's rect, in world space.</summary>
        internal Rect WorldRect => ((RectTransform)transform).WorldRect;
    }

    /// <summary>The layer collision matrix of the project's physics settings; every pair collides until told not to.</summary>
    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> Ignored = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                Ignored.Add((layer1, layer2));
                Ignored.Add((layer2, layer1));
            }
            else
            {
                Ignored.Remove((layer1, layer2));
                Ignored.Remove((layer2, layer1));
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => Ignored.Contains((layer1, layer2));
    }

    public sealed class BoxCollider2D : Collider2D
    {
    }

    public sealed class Rigidbody2D : Component
    {
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;

        /// <summary>
        /// The order an object is drawn and hit in: that of its nearest canvas that overrides sorting,
        /// else 0; the stand-in's own helper, which the host also reads.
        /// </summary>
        public static int SortingOrderOf(Transform t) => t.GetComponentsInParent<Canvas>().FirstOrDefault(c => c.m_OverrideSorting)?.m_SortingOrder ?? 0;
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        [SerializeField] private bool m_BlocksRaycasts = true;

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }
    }

    public sealed class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Ignores the camera and always returns true.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            return true;
        }

        /// <summary>The child's rect in the root's local space.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            // Only the child's own rect, where Unity also encloses the rects of the child's
            // descendants.
            var rt = child as RectTransform;
            if (rt == null)
            {
                return new Bounds(root.InverseTransformPoint(child.position), Vector3.zero);
            }

            Rect r = rt.rect;
            Vector3 a = root.InverseTransformPoint(rt.TransformPoint(new Vector3(r.xMin, r.yMin)));
            Vector3 b = root.InverseTransformPoint(rt.TransformPoint(new Vector3(r.xMax, r.yMax)));
            var bounds = new Bounds();
            bounds.SetMinMax(new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), 0), new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), 0));
            return bounds;
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is ignored; nothing here loads renamed fields from it.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
