/*
 * Shows a damage number that rises and fades at its spawn point instead of flying to a target. Its
 * colour is chosen by crit, then miss, then normal. A crit rises 60 units over 1.5 s and fades out
 * during the second half. Any other number jumps 45 right and 30 up with an arc of 15 in 0.4 s,
 * while it shrinks to 0.6 and fades over the last 0.2 s.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class FxFlyingText : CommonFxFlying
	{
		[SerializeField]
		private TMPro.TextMeshProUGUI _fxText;
		[SerializeField]
		private CanvasGroup _canvasGroup;
		private bool _isCrit = false;		

		[SerializeField]
		private Color _normalColor = new Color(220f/255f, 210f/255f, 85f/255f, 1);
		[SerializeField]
		private Color _critColor = new Color(204f/255f, 72f/255f, 58f/255f, 1);
		[SerializeField]
		private Color _missColor = Color.white;
		
		public void Init(Vector3 from, int val, bool isCrit, bool isMiss)
		{
			// Alpha is restored because the previous use of this pooled instance faded it to zero.
			_canvasGroup.alpha = 1;
			_isCrit = isCrit;

			// When both isCrit and isMiss are set, the crit colour and the crit animation win.
			if (isCrit)
			{
				_fxText.color = _critColor;
			}
			else if (isMiss)
			{
				_fxText.color = _missColor;
			}
			else
			{
				_fxText.color = _normalColor;
			}

			_fxText.text = val.ToString();
			
			// The base Init that takes only a start point is used, so no destination is set. This
			// effect's ProcessFlying never moves toward one.
			Init(from);
		}

		protected override IEnumerator ProcessFlying()
		{			
			Tween tween;

			if (_isCrit)
			{
				tween = DOTween.Sequence()
								.Insert(0, Transform.DOLocalMoveY(60, 1.5f).SetRelative(true).SetEase(Ease.OutSine))
								.Insert(0.75f, _canvasGroup.DOFade(0, 0.75f).SetEase(Ease.Linear))
								.SetEase(Ease.Linear);
			}
			else
			{
				tween = DOTween.Sequence()
								.Append(Transform.DOLocalJump(new Vector3(45, 30), 15, 1, 0.4f).SetEase(Ease.Linear).SetRelative(true))
								.Insert(0.2f, 
									_canvasGroup.DOFade(0, 0.2f).SetEase(Ease.Linear)
								).Insert(0, 
									Transform.DOScale(0.6f, 0.4f).SetEase(Ease.Linear)
								);
			}

			yield return tween.WaitForCompletion();
		}
	}
}
