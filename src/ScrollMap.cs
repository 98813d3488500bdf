/*
 * A drag adds each event's pointer delta straight to the content's anchored position, with no
 * bounds or inertia. Setting ScaleFactor writes the same factor to x and y while z stays 1. Awake
 * publishes the component as Instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    /// <summary>
    /// The raid map's scrolling view: dragging moves its content, ScaleFactor zooms it.
    /// </summary>
    public class ScrollMap : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform _content;

        private float _scaleFactor = 1;

        public static ScrollMap Instance { get; private set; }

        public float ScaleFactor
        {
            get => _scaleFactor;
            set
            {
                _scaleFactor = value;
                // Scaling happens about the content's pivot, and the anchored position is left as
                // it is.
                _content.localScale = new Vector3(value, value, 1);
            }
        }

        private void Awake()
        {
            // Each Awake overwrites Instance, so the last ScrollMap to wake is the one reached
            // through it.
            Instance = this;
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData) => _content.anchoredPosition += eventData.delta;

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
