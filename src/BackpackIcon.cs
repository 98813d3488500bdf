/*
 * Fades a canvas group in, holds it fully visible, then fades it out, replacing any sequence still
 * running.
 */
using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
	public class BackpackIcon : MonoBehaviour
	{
		[SerializeField] private RectTransform _center;
		[SerializeField] private CanvasGroup _canvasGroup;

		private Tween _alphaTween;
		
		public RectTransform Center => _center;

		private void Awake()
		{
			_canvasGroup.alpha = 0;
		}
		
		public void Show(float time)
		{
			_alphaTween.SafeKill(false);
			// Each fade lasts 0.4 s, so the hold is time minus 0.4; with time 2 the icon stays
			// opaque 1.6 s and is gone after 2.4 s.
			_alphaTween = DOTween.Sequence()
				.Append(_canvasGroup.DOFade(1, 0.4f).SetEase(Ease.Linear))
				.AppendInterval(time - 0.4f)
				.Append(_canvasGroup.DOFade(0, 0.4f).SetEase(Ease.Linear));
		}
	}
}
