using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
    public static class TweenExtension
    {
        /// <summary>
        /// Kills the tween if there is one and it is still active.
        /// </summary>
        public static void SafeKill(this Tween tween, bool complete = false)
        {
            if (tween != null && tween.IsActive())
            {
                tween.Kill(complete);
            }
        }

        /// <summary>
        /// Completes the tween if there is one and it is still active.
        /// </summary>
        public static void SafeComplete(this Tween tween, bool withCallbacks)
        {
            if (tween != null && tween.IsActive())
            {
                tween.Complete(withCallbacks);
            }
        }

        /// <summary>
        /// Flies the transform to a world position along an arc; randomSide bends the arc to either
        /// side at random, otherwise it bends upwards.
        /// </summary>
        public static Tweener DOFly(this Transform transform, Vector3 destination, float duration, bool randomSide)
        {
            var start = transform.position;
            var path = destination - start;
            var normal = new Vector3(-path.y, path.x, 0) * 0.3f;
            if (randomSide ? Random.value < 0.5f : normal.y < 0)
            {
                normal = -normal;
            }

            var control = (start + destination) / 2 + normal;
            var progress = 0f;
            return DOTween.To(() => progress, t =>
            {
                progress = t;
                var u = 1 - t;
                transform.position = start * (u * u) + control * (2 * u * t) + destination * (t * t);
            }, 1f, duration).SetTarget(transform).SetEase(Ease.InOutQuad);
        }

        public static bool IsPlaying(this DOTweenAnimation animation) => animation.tween != null && animation.tween.IsPlaying();
    }
}
