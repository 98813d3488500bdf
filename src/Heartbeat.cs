using DG.Tweening;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The beating heart of one infection stage: it pulses while shown.
    /// </summary>
    public class Heartbeat : MonoBehaviour
    {
        private Tween _beat;

        private void OnEnable()
        {
            transform.localScale = Vector3.one;
            _beat = transform.DOScale(1.1f, 0.4f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDisable()
        {
            _beat.SafeKill();
        }
    }
}
