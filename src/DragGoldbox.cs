/*
 * Builds a drag position from the pointer deltas, starting at the transform's position when each
 * drag begins. While IsEnabled is true, it reports every step with its delta and reports the end
 * of the drag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    /// <summary>
    /// Lets the player drag the gold box while enabled; releasing it ends the drag.
    /// </summary>
    public class DragGoldbox : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Vector3 _position;

        public bool IsEnabled { private get; set; }

        public event Action<Vector3, Vector3> OnDrag = (p, d) => { };
        public event Action OnDragEnded = () => { };

        public void OnBeginDrag(PointerEventData eventData) => _position = transform.position;

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (IsEnabled)
            {
                // The transform is not moved here; only the running position goes out.
                _position += (Vector3)eventData.delta;
                OnDrag(_position, eventData.delta);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (IsEnabled)
            {
                OnDragEnded();
            }
        }
    }
}
