/*
 * Animates one spawned figure. It stays hidden for a random delay of up to half a second of real
 * time, then walks one or two relative straight steps at a fixed speed, then fires the "Die"
 * animator trigger. Every wait uses unscaled time, so the figure keeps moving even when
 * Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class BurningMan : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private RectTransform _transform;

        private IEnumerator Start()
        {
            _image.enabled = false;

            yield return new WaitForSecondsRealtime(Random.value / 2f);

            _image.enabled = true;

            // The integer Random.Range excludes its upper bound, so there are 1 or 2 steps.
            var stepCount = Random.Range(1, 3);
            var steps = new List<Vector2>();
            for (var i = 0; i < stepCount; i++)
            {
                // x lies between 0 and 70, and y is an integer from -50 to 49. A step shorter than
                // 40 is stretched to length 40, so (10, 0) becomes (40, 0). A zero vector stays
                // zero, because its normalized form is zero.
                var vector = new Vector2(Random.value * 70, Random.Range(-50, 50));
                if (vector.magnitude < 40)
                {
                    vector = vector.normalized * 40;
                }
                steps.Add(vector);
            }

            foreach (var step in steps)
            {
                // SetSpeedBased makes 60 a speed in units per second instead of a duration, so a
                // 40-unit step takes about 0.67 seconds. SetRelative adds the step to the current
                // position.
                yield return _transform.DOAnchorPos(step, 60)
                                       .SetRelative()
                                       .SetEase(Ease.Linear)
                                       .SetSpeedBased()
                                       .SetUpdate(true)
                                       .WaitForCompletion();
            }

            _animator.SetTrigger("Die");
        }
    }
}
