/*
 * Flies a credit icon to its target in a random 0.5 to 0.75 s, then pops it from 2.5 times its
 * size back to normal over 0.3 s.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo
{
	public class FxFlyingCredits : CommonFxFlying
	{
		protected override IEnumerator ProcessFlying()
		{
			yield return StartCoroutine(ProcessFlying(UnityEngine.Random.Range(0.5f, 0.75f)));
			transform.localScale = new Vector3(2.5f, 2.5f, 1);
			yield return transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).WaitForCompletion();
		}	
	}
}
