/*
 * Opens the OpenGoldboxMenu through MenuManager when the Button on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo {
	[RequireComponent(typeof(Button))]
	public class ShopButton : MonoBehaviour {
		private void Awake() {
			GetComponent<Button>().onClick.AddListener(Click);
		}

		private void Click() {
			MenuManager.Instance.OpenMenu<OpenGoldboxMenu>();
		}
	}
}
