/*
 * Plays the shared button click sound whenever the referenced Button is clicked, subscribing on
 * Awake and unsubscribing on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
	public class OnClickSound : MonoBehaviour {
		[SerializeField] private Button cashedButton;
		
		private void Awake() {
			cashedButton.onClick.AddListener(OnBtnClicked);
		}

		private void OnDestroy() {
			cashedButton.onClick.RemoveListener(OnBtnClicked);
		}

		private void OnBtnClicked() {
			SoundManager.Instance.ButtonClick();
		}

	}
}
