/*
 * Loops two idle animations on an item display. The shine image spins continuously, and the item
 * icon bobs up and down. Both tweens are endless, so OnDestroy kills whichever one is still alive.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo 
{
	public class FxAnimatedItem : MonoBehaviour 
	{
		public Image parentEmptyImage;
		public Image itemIcon;
		public Image shine;

		private Tweener shineTweener;
		private Tweener itemTweener;

		public void Animate()
		{
			// The tween turns the shine to 180 degrees over 3.8 s and restarts, with no end.
			// OnKill clears the field so OnDestroy does not kill an already dead tween.
			shineTweener = shine.transform.DOLocalRotate(new Vector3(0, 0, 180), 3.8f).SetEase(Ease.Linear).SetLoops(-1)
				.OnKill(() => shineTweener = null);

			// The icon is lifted 3 units and then tweened 6 units down and back. It therefore bobs
			// between +3 and -3 around the position it had before Animate was called.
			itemIcon.transform.localPosition = new Vector3(
										itemIcon.transform.localPosition.x,
										itemIcon.transform.localPosition.y + 3f, 
										itemIcon.transform.localPosition.z);
			var endval = new Vector3(itemIcon.transform.localPosition.x,
													itemIcon.transform.localPosition.y - 6, 
													itemIcon.transform.localPosition.z);
			itemTweener = itemIcon.transform.DOLocalMove(endval, 0.7f)
				.SetEase(Ease.InOutQuad)
				.SetLoops(-1, LoopType.Yoyo)
				.OnKill(() => itemTweener = null);
		}

		private void OnDestroy()
		{
			if (shineTweener != null)
			{
				shineTweener.Kill();
			}
			if (itemTweener != null)
			{
				itemTweener.Kill();
			}
		}
	}
}
