// Stand-in for the Unity engine (UnityEngine): objects, the hierarchy, components and their
// messages, and the frame loop that the console host drives. Not Unity; it makes no picture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool Destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value ?? "";
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }

            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.KeepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject root in Engine.Roots.ToArray())
            {
                foreach (GameObject go in root.transform.Walk(false).Select(t => t.gameObject))
                {
                    if (go is T g)
                    {
                        found.Add(g);
                    }

                    found.AddRange(go.Components.Where(c => !c.Destroyed).OfType<T>());
                }
            }

            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Cloner.Clone(original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Cloner.Clone(original, parent, false, go =>
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            });
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here, unlike Unity, whose HeaderAttribute keeps it in its
        /// public header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        /// <summary>
        /// The height is dropped here, unlike Unity, whose SpaceAttribute keeps it in its public
        /// height field.
        /// </summary>
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] Types;

        public RequireComponent(Type requiredComponent) => Types = new[] { requiredComponent };

        public RequireComponent(Type requiredComponent, Type requiredComponent2) => Types = new[] { requiredComponent, requiredComponent2 };
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;
        internal bool IsAsset;
        internal bool KeepOnLoad;

        /// <summary>
        /// A plain field that takes any string in this stub, unlike Unity, whose tag property
        /// throws for a tag that is not defined in the project.
        /// </summary>
        public string tag = "Untagged";

        /// <summary>
        /// A plain field that takes any int here, unlike Unity, whose layer setter logs an error
        /// for values outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null, false)
        {
        }

        internal GameObject(string name, Transform parent, bool asset)
        {
            this.name = name;
            IsAsset = asset && parent == null;
            // Every new game object gets a RectTransform in this stub, so transform is always a
            // RectTransform, unlike Unity, which gives a plain Transform unless a UI component
            // requires a RectTransform.
            var t = new RectTransform();
            t.Owner = this;
            Components.Add(t);
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            else if (!asset)
            {
                Engine.Roots.Add(this);
            }
        }

        public Transform transform => (Transform)Components[0];

        public GameObject gameObject => this;

        public bool activeSelf => ActiveSelf;

        public bool activeInHierarchy => !Destroyed && ActiveSelf && InScene &&
                                         (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool InScene => !transform.root.gameObject.IsAsset && !transform.root.gameObject.Destroyed;

        public void SetActive(bool value)
        {
            if (ActiveSelf == value || Destroyed)
            {
                return;
            }

            bool was = activeInHierarchy;
            ActiveSelf = value;
            if (was != activeInHierarchy)
            {
                Engine.ActivationChanged(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// DisallowMultipleComponent is never checked here, so a second copy of such a component is
        /// added, unlike Unity, which refuses, logs an error and returns null.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return transform;
            }

            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type t in req.Types.Where(t => GetComponent(t) == null))
                {
                    AddComponent(t);
                }
            }

            var c = (Component)Activator.CreateInstance(type, true);
            c.Owner = this;
            Components.Add(c);
            if (activeInHierarchy)
            {
                Engine.Activate(c);
            }

            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !c.Destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => Components.Where(c => !c.Destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
    }

    public class Component : Object
    {
        internal GameObject Owner;

        public GameObject gameObject => Owner;

        public Transform transform => Owner?.transform;

        public override string name
        {
            get => Owner?.name ?? base.name;
            set
            {
                if (Owner != null)
                {
                    Owner.name = value;
                }
            }
        }

        public string tag => Owner.tag;

        public T GetComponent<T>() => Owner.GetComponent<T>();

        public Component GetComponent(Type type) => Owner.GetComponent(type);

        public T[] GetComponents<T>() => Owner.GetComponents<T>();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transform.Walk(includeInactive).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();

        /// <summary>
        /// Collects from every ancestor whether its object is active or not, unlike Unity, whose
        /// overload without includeInactive skips inactive objects.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            var found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                found.AddRange(t.gameObject.GetComponents<T>());
            }

            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if ((t.gameObject.activeInHierarchy || !t.gameObject.InScene) && t.gameObject.GetComponent<T>() is T c && c != null)
                {
                    return c;
                }
            }

            return default;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal bool Awoken;
        internal bool Live;
        internal bool Started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }

                m_Enabled = value;
                if (!Destroyed && Owner != null && Owner.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.Activate(this);
                    }
                    else
                    {
                        Engine.Deactivate(this, false);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => enabled && Owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }

            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }

            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform Parent;
        internal readonly List<Transform> Children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        public Transform parent
        {
            get => Parent;
            set => SetParent(value, true);
        }

        public Transform root => Parent == null ? this : Parent.root;

        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

        public void SetSiblingIndex(int index)
        {
            if (Parent != null)
            {
                Parent.Children.Remove(this);
                Parent.Children.Insert(Math.Clamp(index, 0, Parent.Children.Count), this);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t?.Children.FirstOrDefault(c => c.name == part);
            }

            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == Parent)
            {
                return;
            }

            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            GameObject go = gameObject;
            if (Parent != null)
            {
                Parent.Children.Remove(this);
            }
            else
            {
                Engine.Roots.Remove(go);
            }

            Parent = p;
            if (p != null)
            {
                p.Children.Add(this);
                go.IsAsset = false;
            }
            else if (!go.IsAsset)
            {
                Engine.Roots.Add(go);
            }

            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }

            if (wasActive != go.activeInHierarchy)
            {
                Engine.ActivationChanged(go, !wasActive);
            }
        }

        private static float Div(float a, float b) => b == 0 ? a : a / b;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => Parent == null ? _localScale : Vector3.Scale(Parent.lossyScale, _localScale);

        public Quaternion rotation
        {
            get => Parent == null ? _localRotation : Parent.rotation * _localRotation;
            set => _localRotation = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => Parent == null ? _localPosition : Parent.TransformPoint(_localPosition);
            set => _localPosition = Parent == null ? value : Parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.Parent)
            {
                if (t == p)
                {
                    return true;
                }
            }

            return false;
        }

        internal IEnumerable<Transform> Walk(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                yield break;
            }

            yield return this;
            foreach (Transform child in Children.ToArray())
            {
                foreach (Transform t in child.Walk(includeInactive))
                {
                    yield return t;
                }
            }
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
            }
        }

        /// <summary>The size is the anchors' share of the parent's size plus sizeDelta, as in Unity.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = Parent is RectTransform p ? p.rect.size : Vector2.zero;
                Vector2 size = Vector2.Scale(anchorMax - anchorMin, parentSize) + m_SizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = Parent is RectTransform p ? p.rect.size : Vector2.zero;
            Vector2 fromAnchors = Vector2.Scale(anchorMax - anchorMin, parentSize);
            m_SizeDelta = axis == Axis.Horizontal ? new Vector2(size - fromAnchors.x, m_SizeDelta.y) : new Vector2(m_SizeDelta.x, size - fromAnchors.y);
        }

        /// <summary>The rect in world space; the stand-in's own helper, which the host also reads.</summary>
        public Rect WorldRect
        {
            get
            {
                Rect r = rect;
                Vector3 a = TransformPoint(new Vector3(r.xMin, r.yMin));
                Vector3 b = TransformPoint(new Vector3(r.xMax, r.yMax));
                return Rect.MinMaxRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y));
            }
        }
    }

    /// <summary>The frame loop: the host calls RunFrame, and the stand-in sends the messages.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        private static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        private static readonly List<(Object obj, float time)> PendingDestroy = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> MessageCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<(Collider2D, Collider2D)> Touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Frame phases the stand-in's own parts hook into (tweens, Steam callbacks).</summary>
        internal static event Action AfterUpdate = () => { };

        public static IReadOnlyList<GameObject> RootObjects => Roots;

        /// <summary>Runs one frame of 1/60 s: Start, Update, triggers, coroutines, tweens, then destruction.</summary>
        public static void RunFrame()
        {
            Time.Advance();
            foreach (Behaviour b in Behaviours.ToArray())
            {
                if (b.Live && !b.Started && !b.Destroyed)
                {
                    b.Started = true;
                    object result = Send(b, "Start");
                    if (result is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }

            foreach (Behaviour b in Behaviours.ToArray())
            {
                if (b.Live && b.Started && !b.Destroyed)
                {
                    Send(b, "Update");
                }
            }

            CheckTriggers();
            Coroutines.Resume(false);
            AfterUpdate();
            Coroutines.Resume(true);
            Input.EndFrame();
            EndOfFrame();
        }

        /// <summary>Destroys every object, clears time, tweens and input, for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots.ToArray())
            {
                DestroyNow(root);
            }

            Roots.Clear();
            Behaviours.Clear();
            PendingDestroy.Clear();
            Touching.Clear();
            Coroutines.Clear();
            ResetHooks();
            Time.Reset();
            Random.InitState((int)DateTime.Now.Ticks);
            Input.Reset();
            Resources.ClearCache();
            Application.QuitRequested = false;
        }

        internal static event Action ResetHooks = () => { };

        internal static object Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMessage(c.GetType(), message, args.Length);
            if (m == null)
            {
                return null;
            }

            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            if (MessageCache.TryGetValue((type, message), out MethodInfo cached))
            {
                return cached;
            }

            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
            }

            MessageCache[(type, message)] = found;
            return found;
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Transform t in go.transform.Walk(true).ToArray())
            {
                GameObject g = t.gameObject;
                if (g.Destroyed || g.activeInHierarchy != nowActive)
                {
                    continue;
                }

                foreach (Component c in g.Components.ToArray())
                {
                    if (nowActive)
                    {
                        Activate(c);
                    }
                    else
                    {
                        Deactivate(c, true);
                    }
                }
            }
        }

        internal static void Activate(Component c)
        {
            if (!(c is Behaviour b) || b.Destroyed || !b.gameObject.activeInHierarchy)
            {
                return;
            }

            if (!b.Awoken)
            {
                b.Awoken = true;
                Behaviours.Add(b);
                Send(b, "Awake");
            }

            if (b.enabled && !b.Live && !b.Destroyed && b.gameObject.activeInHierarchy)
            {
                b.Live = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Deactivate(Component c, bool objectDisabled)
        {
            if (!(c is Behaviour b))
            {
                return;
            }

            if (objectDisabled && b is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }

            if (b.Live)
            {
                b.Live = false;
                Send(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => PendingDestroy.Add((obj, Time.time + delay));

        private static void EndOfFrame()
        {
            foreach ((Object obj, float time) in PendingDestroy.ToArray())
            {
                if (time <= Time.time)
                {
                    PendingDestroy.Remove((obj, time));
                    DestroyNow(obj);
                }
            }

            SceneManagement.SceneManager.LoadPending();
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }

            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    ActivationChanged(go, false);
                }

                foreach (Transform t in go.transform.Walk(true).Reverse().ToArray())
                {
                    foreach (Component c in t.gameObject.Components.ToArray())
                    {
                        DestroyComponent(c);
                    }

                    t.gameObject.Destroyed = true;
                }

                if (go.transform.Parent != null)
                {
                    go.transform.Parent.Children.Remove(go.transform);
                }

                Roots.Remove(go);
            }
            else if (obj is Transform tr)
            {
                // Destroying a Transform destroys its whole game object in this stub, unlike
                // Unity, which refuses to destroy a Transform component and logs an error instead.
                DestroyNow(tr.gameObject);
            }
            else if (obj is Component c)
            {
                if (c.gameObject.activeInHierarchy)
                {
                    Deactivate(c, true);
                }

                DestroyComponent(c);
                c.gameObject.Components.Remove(c);
            }
            else
            {
                obj.Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }

                if (b.Awoken)
                {
                    Send(b, "OnDestroy");
                }

                Behaviours.Remove(b);
            }

            c.Destroyed = true;
        }

        /// <summary>Trigger messages between colliders that have started, so their objects' Start comes first, as in Unity.</summary>
        private static void CheckTriggers()
        {
            Collider2D[] colliders = Behaviours.OfType<Collider2D>().Where(c => c.Live && c.Started).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    if (!Physics2D.GetIgnoreLayerCollision(colliders[i].gameObject.layer, colliders[j].gameObject.layer) &&
                        colliders[i].WorldRect.Overlaps(colliders[j].WorldRect))
                    {
                        now.Add((colliders[i], colliders[j]));
                    }
                }
            }

            foreach ((Collider2D a, Collider2D b) in now.Where(p => !Touching.Contains(p)).ToArray())
            {
                foreach (Component c in a.gameObject.Components.ToArray())
                {
                    if (c is Behaviour be && be.Live)
                    {
                        Send(c, "OnTriggerEnter2D", b);
                    }
                }

                foreach (Component c in b.gameObject.Components.ToArray())
                {
                    if (c is Behaviour be && be.Live)
                    {
                        Send(c, "OnTriggerEnter2D", a);
                    }
                }
            }

            Touching.Clear();
            Touching.UnionWith(now);
        }
    }
}
