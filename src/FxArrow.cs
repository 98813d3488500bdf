/*
 * Bobs this object down by moveDistance and back up in a 0.4 s endless yoyo, starting from its
 * position at Start. The tween is killed on destroy.
 */
using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
    public class FxArrow : MonoBehaviour
    {
        private Tweener arrowTweener;

        public float moveDistance = 8f;
        
        void Start()
        {
            // moveDistance is read only once here, so changing it later has no effect on the
            // running tween.
            arrowTweener = transform.DOLocalMoveY(transform.localPosition.y - moveDistance, 0.4f)
                                .SetLoops(-1, LoopType.Yoyo)
                                .SetEase(Ease.InOutQuad)
                                .OnKill(() => arrowTweener = null);
        }

        void OnDestroy()
        {
            if (arrowTweener != null)
            {
                arrowTweener.Kill();
            }
        }
    }
}
