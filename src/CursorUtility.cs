using UnityEngine;
using UnityEngine.EventSystems;

namespace AlvoRo
{
    public static class CursorUtility
    {
        /// <summary>
        /// A left click at the mouse's position.
        /// </summary>
        public static PointerEventData GenerateClickData() => new PointerEventData(EventSystem.current)
        {
            button = PointerEventData.InputButton.Left,
            position = Input.mousePosition,
            pressPosition = Input.mousePosition,
            eligibleForClick = true
        };

        /// <summary>
        /// Puts the cursor in the middle of the screen: locking it centres it, and unlocking leaves it there.
        /// </summary>
        public static void CenterCursor()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.lockState = CursorLockMode.None;
        }
    }
}
