// Stand-in for Unity's UI (UnityEngine.UI), its event system (UnityEngine.EventSystems), UnityEvent
// (UnityEngine.Events) and the video player (UnityEngine.Video). The components hold what the code
// sets and fire their events; nothing is drawn. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// UnityEvent keeps its listeners in a list and calls a snapshot of that list on Invoke, and
    /// ExecuteEvents finds a GameObject's active handlers of an interface and calls each one,
    /// logging what they throw. The UI controls hold their values and raise their events when those
    /// values change. GraphicRaycaster lists the graphics under a point, and the layout groups
    /// stack their children.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only listeners added in code; Unity also calls the listeners set in the inspector, which
        /// this list never holds.
        /// </summary>
        [NonSerialized] internal List<Delegate> Listeners = new List<Delegate>();

        public void RemoveAllListeners() => Listeners.Clear();

        internal void InvokeAll(Action<Delegate> call)
        {
            foreach (Delegate d in Listeners.ToArray())
            {
                call(d);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Listeners.Add(call);

        public void RemoveListener(UnityAction call) => Listeners.Remove(call);

        public void Invoke() => InvokeAll(d => ((UnityAction)d)());
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => Listeners.Remove(call);

        public void Invoke(T0 arg0) => InvokeAll(d => ((UnityAction<T0>)d)(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class BaseEventData
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => FindObjectOfType<EventSystem>();
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem)
        {
        }

        public InputButton button { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerPress { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, e) => h.OnInitializePotentialDrag((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag((PointerEventData)e);

        /// <summary>The first object up from root, itself included, with an active handler of T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Any())
                {
                    return t.gameObject;
                }
            }

            return null;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target).ToList();
            foreach (T h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
            {
                Execute(handler, eventData, callbackFunction);
            }

            return handler;
        }

        private static IEnumerable<T> Handlers<T>(GameObject go) =>
            go == null || !go.activeInHierarchy
                ? Enumerable.Empty<T>()
                : go.Components.Where(c => !c.Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).OfType<T>();
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Filled
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        /// <summary>The sprite's own size; art is missing here, and a blank sprite is 32 by 32.</summary>
        public void SetNativeSize()
        {
            if (m_Sprite != null)
            {
                rectTransform.sizeDelta = new Vector2(32, 32);
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1
        }

        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Transition transition { get; set; } = Transition.ColorTint;

        /// <summary>
        /// Reads only this control's flag; Unity also gives false when a parent CanvasGroup is not
        /// interactable.
        /// </summary>
        public bool IsInteractable() => m_Interactable;

        protected virtual void Awake()
        {
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// The pointer methods are empty: no colour tint or selection state changes.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable)
            {
                m_OnClick.Invoke();
            }
        }
    }

    /// <summary>A drag along the slider moves its value in proportion to its width.</summary>
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (v != m_Value)
                {
                    m_Value = v;
                    m_OnValueChanged.Invoke(v);
                }
            }
        }

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        private float _dragged;

        /// <summary>
        /// Moves the value by whole units only and carries the rest, where Unity sets the value
        /// from the pointer's position. For example, a slider 200 wide that runs from 0 to 10,
        /// dragged 30, adds 1.5: the value goes up 1 and 0.5 waits for the next drag.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!IsInteractable())
            {
                return;
            }

            _dragged += eventData.delta.x / Mathf.Max(rectTransform.rect.width, 1) * (m_MaxValue - m_MinValue);
            float whole = (float)System.Math.Truncate(_dragged);
            _dragged -= whole;
            value = m_Value + whole;
        }

        private RectTransform rectTransform => (RectTransform)transform;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (value != m_IsOn)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                isOn = !isOn;
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// Stored only; nothing scrolls or slows down.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 velocity { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private float m_ScaleFactor = 1;

        /// <summary>
        /// Stored only; nothing is scaled by it.
        /// </summary>
        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = value;
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        /// <summary>
        /// The active graphics under the pointer that take raycasts, topmost (highest sorting order,
        /// then last drawn) first.
        /// </summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Walks every object under the root, not only this raycaster's canvas as in Unity.
            IEnumerable<Graphic> graphics = transform.root.Walk(false)
                .SelectMany(t => t.gameObject.GetComponents<Graphic>())
                .Where(g => g.isActiveAndEnabled && g.raycastTarget && !BlockedByGroup(g) && g.rectTransform.WorldRect.Contains(eventData.position));
            resultAppendList.AddRange(graphics.Reverse().OrderByDescending(g => Canvas.SortingOrderOf(g.transform)).Select(g => new RaycastResult { gameObject = g.gameObject }));
        }

        private static bool BlockedByGroup(Graphic g)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public interface ILayoutGroup
    {
    }

    /// <summary>Lays the active children out in a row or a column, in sibling order.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour, ILayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        internal abstract bool Vertical { get; }

        /// <summary>
        /// Only stacks children by their sizeDelta from the parent's top or left, with no padding,
        /// alignment or child sizing as in Unity, and only on enable or a forced rebuild. Children
        /// 40 and 60 tall with spacing 10 get y values of -20 and -80.
        /// </summary>
        internal void Layout()
        {
            float offset = 0;
            foreach (Transform child in transform.Children.Where(c => c.gameObject.activeSelf))
            {
                var rt = (RectTransform)child;
                Vector2 size = rt.sizeDelta;
                rt.anchoredPosition = Vertical ? new Vector2(rt.anchoredPosition.x, -offset - size.y / 2) : new Vector2(offset + size.x / 2, rt.anchoredPosition.y);
                offset += (Vertical ? size.y : size.x) + spacing;
            }
        }

        private void OnEnable() => Layout();
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool Vertical => false;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool Vertical => true;
    }

    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            foreach (HorizontalOrVerticalLayoutGroup group in layoutRoot.GetComponentsInChildren<HorizontalOrVerticalLayoutGroup>(true).Reverse())
            {
                group.Layout();
            }
        }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        /// <summary>
        /// Every clip is five seconds long.
        /// </summary>
        public double length => 5;
    }

    /// <summary>Plays no picture: it is prepared a frame after Prepare and keeps its play state.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        [SerializeField] private VideoClip m_Clip;
        private int _preparedFrame = -1;

        public VideoClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public bool isPrepared => _preparedFrame >= 0 && Time.frameCount > _preparedFrame;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Ignores the track index and adds an AudioSource when there is none, where Unity returns
        /// the source set for that track, which can be null.
        /// </summary>
        public AudioSource GetTargetAudioSource(ushort trackIndex) => GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();

        public void Prepare() => _preparedFrame = Time.frameCount;

        /// <summary>
        /// isPlaying stays true until Pause, since no clip ever ends.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;
    }
}
