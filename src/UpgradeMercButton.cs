/*
 * Opens the inventory menu on click and shows a notification icon while the current mercenary can
 * upgrade perks, rechecking whenever the current mercenary or the credits total changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
	[RequireComponent(typeof(Button))]
	public class UpgradeMercButton : MonoBehaviour {
		[SerializeField] private GameObject _notifyIcon;

		private void Awake() {
			GetComponent<Button>().onClick.AddListener(OnClick);
			// Sets the icon's state right away, since neither event fires until something changes.
			OnCurrentMercenaryChanged(Mercenaries.Instance.CurrentMercenary);
			Mercenaries.Instance.CurrentMercenaryChanged += OnCurrentMercenaryChanged;
			Credits.Instance.Changed += OnCreditsChanged;
		}

		private void OnDestroy() {
			// The singletons may already be gone at teardown, hence the null checks.
			if (Mercenaries.Instance != null)
				Mercenaries.Instance.CurrentMercenaryChanged -= OnCurrentMercenaryChanged;
			if (Credits.Instance != null)
				Credits.Instance.Changed -= OnCreditsChanged;
		}

		private void OnCreditsChanged(int current, int delta) {
			_notifyIcon.SetActive(Mercenaries.Instance.CurrentMercenary.CanUpgradePerks());
		}

		private void OnClick() {
			MenuManager.Instance.OpenMenu<InventoryMenu>();
		}

		private void OnCurrentMercenaryChanged(Mercenary merc) {
			_notifyIcon.SetActive(merc.CanUpgradePerks());
		}
	}
}
