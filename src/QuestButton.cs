/*
 * Opens the quest menu through MenuManager when the Button on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
	[RequireComponent(typeof(Button))]
	public class QuestButton : MonoBehaviour {
		private void Awake() {
			GetComponent<Button>().onClick.AddListener(OpenMenu);
		}

		private void OpenMenu() {
			MenuManager.Instance.OpenMenu<QuestMenu>();
		}
	}
}
