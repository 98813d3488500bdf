/*
 * Shows a crit or miss label with a white flash covering its changes. The flash fades in over 0.1
 * s, and then the label appears while the flash fades out. Meanwhile the label hops up 14 units
 * and down 7 units, ending 7 units higher. After fadeDelay, the flash covers the label again, the
 * label is hidden, the flash clears and the object deactivates.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo
{
	public class FxLabel : MonoBehaviour
	{
		public enum LabelType
		{
			Miss,
			Crit
		}

		[SerializeField]
		private Image labelBg;
		[SerializeField]
		private Image whiteFade;
		[SerializeField]
		private Sprite labelCritSprite;
		[SerializeField]
		private Sprite labelMissSprite;

		[HideInInspector]
		public bool IsRunning;

		private const float fadeShowTime = 0.1f;
		private const float moveUpTime = 0.15f;

		public void ShowLabel (LabelType type, float fadeDelay = 0.5f)
		{
			// Input.mousePosition has a z of zero, so the converted point lies at the camera's
			// depth. The local z is zeroed afterwards for that reason.
			var startPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			ShowLabel(type, startPosition, fadeDelay);
		}

		public void ShowLabel(LabelType type, Vector3 startPosition, float fadeDelay = 0.5f)
		{
			gameObject.SetActive(true);
			IsRunning = true;

			switch (type)
			{
				case LabelType.Crit:
					labelBg.sprite = labelCritSprite;
					break;
				case LabelType.Miss:
					labelBg.sprite = labelMissSprite;
					break;
			}

			transform.position = startPosition;

			// Zeroing the local z puts the label in its parent's plane, whatever depth the start
			// position had.
			var localPosition = transform.localPosition;
			localPosition.z = 0;
			transform.localPosition = localPosition;

			// The label stays invisible until the first flash peaks, when ShowFadeCompleted makes
			// it opaque.
			labelBg.color = new Color(1, 1, 1, 0);

			whiteFade.color = new Color(1, 1, 1, 0);
			whiteFade.DOColor(new Color(1, 1, 1, 1), fadeShowTime).OnComplete(ShowFadeCompleted);

			var sequence = DOTween.Sequence();
			sequence.Append(transform.DOLocalMoveY(14f, moveUpTime).SetRelative(true));
			sequence.Append(transform.DOLocalMoveY(-7f, moveUpTime).SetRelative(true));

			StartCoroutine(ProcessLabel(fadeDelay));
		}

		/// <summary>
		/// The timing here is counted from the call to ShowLabel. For example, with the default
		/// fadeDelay of 0.5, the label is hidden at 0.6 s and the object deactivates at 0.7 s.
		/// </summary>
		private IEnumerator ProcessLabel(float fadeDelay)
		{
			yield return new WaitForSeconds(fadeDelay);

			whiteFade.DOColor(new Color(1, 1, 1, 1), fadeShowTime);
			yield return new WaitForSeconds(fadeShowTime);

			labelBg.color = new Color(1, 1, 1, 0);
			whiteFade.DOColor(new Color(1, 1, 1, 0), fadeShowTime);
			yield return new WaitForSeconds(fadeShowTime);

			gameObject.SetActive(false);
			IsRunning = false;
		}

		/// <summary>
		/// This runs when the first flash tween completes, so the label appears under a fully white
		/// cover.
		/// </summary>
		private void ShowFadeCompleted()
		{
			whiteFade.DOColor(new Color(1, 1, 1, 0), fadeShowTime);
			labelBg.color = new Color(1, 1, 1, 1);
		}
	}
}
