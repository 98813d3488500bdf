using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
	[RequireComponent(typeof(Button))]
	public class SpaceshipButton : MonoBehaviour {
		private void Awake() {
			// Opens the spaceship menu on click; a spaceship back from exploring shows its reward.
			GetComponent<Button>().onClick.AddListener(OpenMenu);
		}

		private void OpenMenu() {
			var menu = MenuManager.Instance.OpenMenu<SpaceshipMenu>();
			if (SingletonSettings<Spaceship>.Instance.IsRewardReady) {
				menu.TakeRewardMode();
			}
		}
	}
}
