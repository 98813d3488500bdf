/*
 * Drives the cursor controller from UI pointer events: entering the object applies its mode,
 * leaving removes it, and destroying it while the pointer is inside removes it too. Changing Mode
 * while the pointer is inside swaps the old mode for the new one on the controller at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    public class CursorHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private CursorMode _cursorMode;
        private bool _entered;

        public CursorMode Mode
        {
            get => _cursorMode;
            set
            {
                if (_cursorMode == value)
                {
                    return;
                }

                if (_entered)
                {
                    // The old mode is removed while the field still holds it, and the new one is
                    // applied before the field is overwritten.
                    CursorController.Instance.Remove(_cursorMode);
                    CursorController.Instance.Apply(value);
                }

                _cursorMode = value;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _entered = true;
            CursorController.Instance.Apply(Mode);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _entered = false;
            CursorController.Instance.Remove(Mode);
        }

        private void OnDestroy()
        {
            if (_entered)
            {
                // Routes through OnPointerExit so the flag is cleared and the mode removed just as
                // on a real exit; the event data is not read.
                OnPointerExit(null);
            }
        }
    }
}
