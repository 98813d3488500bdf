/*
 * Button that, after the usual click handling, triggers the game's escape action while
 * interactable.
 */
using UnityEngine.EventSystems;

namespace AlvoRo {
	public class EscapeButton : EnhancedButton {
		public override void OnPointerClick(PointerEventData eventData) {
			base.OnPointerClick(eventData);
			if (interactable)
				GameManager.Instance.Escape();
		}
	}
}
