/*
 * Animates a twinkling star: the image steps through its sprite frames at 0.05 s each, then hides,
 * moves to a random point in the spawn area, and reappears after a random 0.5 to 2 s pause.
 * Enabling restarts the loop from its first frame after an initial random delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class StarEmitter : MonoBehaviour
	{
		[SerializeField] private List<Sprite> stars;
		[SerializeField] private Image activeStar;
		[SerializeField] private RectTransform spawnStarArea;

		private void OnEnable()
		{
			// Ensures only one loop drives the image after re-enabling.
			StopAllCoroutines();
			StartCoroutine(ProcessAnimateStar());
		}

		private IEnumerator ProcessAnimateStar()
		{
			var current = 0;
			ChangeStarPosToRandom();
			activeStar.gameObject.SetActive(false);

			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));

			activeStar.gameObject.SetActive(true);

			while (true)
			{
				activeStar.sprite = stars[current++];

				if (current == stars.Count)
				{
					yield return new WaitForSeconds(0.05f);
					ChangeStarPosToRandom();

					current = 0;

					activeStar.gameObject.SetActive(false);
					var waitTime = UnityEngine.Random.Range(0.5f, 2f);
					var startTime = DateTime.Now;
					// This pause uses wall-clock time, so unlike the WaitForSeconds calls it
					// ignores the time scale.
					while ((DateTime.Now - startTime).TotalSeconds <= waitTime)
					{
						yield return new WaitForFixedUpdate();
					}
					activeStar.gameObject.SetActive(true);
				}
				else
				{
					yield return new WaitForSeconds(0.05f);
				}
			}
		}

		private void ChangeStarPosToRandom()
		{
			// Random point within the area's size, shifted by -5 and -11.
			activeStar.transform.localPosition = new Vector3(UnityEngine.Random.Range(0, spawnStarArea.sizeDelta.x) - 5,
				UnityEngine.Random.Range(0, spawnStarArea.sizeDelta.y) - 11, 0);
		}
	}
}
