/*
 * Plays a short heal burst at a given position. The main image flashes from transparent to opaque
 * and back in 0.3 s. The big crosses rise 8 units and the small crosses rise 4 units over 0.35 s.
 * Then the crosses are moved back down, and the label hides and clears IsRunning.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo
{
	public class FxHealLabel : MonoBehaviour
	{
		public bool IsRunning
		{
			get; private set;
		}

		[SerializeField]
		private Image main;
		[SerializeField]
		private Image[] bigCrosses;
		[SerializeField]
		private Image[] smallCrosses;

		public void Show(Vector3 startPosition)
		{
			gameObject.SetActive(true);
			IsRunning = true;

			transform.position = startPosition;

			StartCoroutine(ProcessLabel());
		}

		private IEnumerator ProcessLabel()
		{			
			main.color = new Color(1, 1, 1, 0);
			// Two yoyo loops of 0.15 s take the image up to full opacity and back down to
			// transparent.
			main.DOColor(new Color(1, 1, 1, 1), 0.15f).SetLoops(2, LoopType.Yoyo);

			foreach (var cross in bigCrosses)
			{
				cross.transform.DOLocalMoveY(8f, 0.35f).SetRelative(true);
			}
			foreach (var cross in smallCrosses)
			{
				cross.transform.DOLocalMoveY(4f, 0.35f).SetRelative(true);
			}

			// This wait matches the 0.35 s rise, so the crosses are at the top when they are moved
			// back.
			yield return new WaitForSeconds(0.35f);

			foreach (var cross in bigCrosses)
			{
				// The crosses move back by the same offsets, so the next Show starts from their
				// original positions.
				cross.transform.DOLocalMoveY(-8f, 0.01f).SetRelative(true);
			}
			foreach (var cross in smallCrosses)
			{
				cross.transform.DOLocalMoveY(-4f, 0.01f).SetRelative(true);
			}

			gameObject.SetActive(false);

			IsRunning = false;
		}
	}
}
