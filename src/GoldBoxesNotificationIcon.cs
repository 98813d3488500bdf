/*
 * Shows a notification image only while the global inventory holds at least one gold box,
 * following its change event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class GoldBoxesNotificationIcon : MonoBehaviour
	{
		[SerializeField] private Image _image;

		private void Awake()
		{
			Singleton<GlobalInventory>.Instance.OnGoldBoxesChanged += OnGoldBoxesChanged;
			// Called once directly so the image matches the current count before any change fires.
			OnGoldBoxesChanged(Singleton<GlobalInventory>.Instance.GoldBoxes);
		}

		private void OnDestroy()
		{
			if (Singleton<GlobalInventory>.Instance != null)
			{
				Singleton<GlobalInventory>.Instance.OnGoldBoxesChanged -= OnGoldBoxesChanged;
			}
		}

		private void OnGoldBoxesChanged(int amount)
		{
			_image.enabled = amount > 0;
		}
	}
}
