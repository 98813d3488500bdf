/*
 * Shows the game timer as hours, minutes and seconds while speedrun mode is enabled, blinking the
 * colons once a second. Awake ties the object's active state to SpeedrunEnabledChanged; OnEnable
 * starts the blink coroutine and OnDisable stops it, so hiding the panel also stops its updates.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace AlvoRo
{
    public class GameTimerPanel : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _output;
        [SerializeField]
        private int _mspace = 6;
        [SerializeField]
        private int _mspaceDot = 2;

        /// <summary>
        /// {0} and {1} are the monospace widths for digits and colons, {2} to {4} are hours,
        /// minutes and seconds as two digits, and {5} is the colon alpha in two hex digits, so 64
        /// becomes 40.
        /// </summary>
        private const string Format = "<mspace={0}>{2:D2}<mspace={1}><alpha=#{5:X2}>:</color><mspace={0}>{3:D2}<mspace={1}><alpha=#{5:X2}>:</color><mspace={0}>{4:D2}</mspace>";

        private Coroutine _animationCoroutine;

        private void Awake()
        {
            SettingsManager.SpeedrunEnabledChanged += gameObject.SetActive;
            
            if (!SettingsManager.SpeedrunEnabled)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            StartAnimation();
        }

        private void OnDisable()
        {
            StopAnimation();
        }

        private void OnDestroy()
        {
            SettingsManager.SpeedrunEnabledChanged -= gameObject.SetActive;
        }

        private void StartAnimation()
        {
            StopAnimation();
            _animationCoroutine = StartCoroutine(Animation());
        }

        private void StopAnimation()
        {
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
                _animationCoroutine = null;
            }
        }

        /// <summary>
        /// The time is read once per 1 s cycle: colons bright for 0.2 s, then dim for 0.8 s, in
        /// real time so the time scale does not slow the blink.
        /// </summary>
        private IEnumerator Animation()
        {
            while (true)
            {
                var time = GameTimer.Instance.CurrentTime;
                SetTime(time, 255);

                yield return new WaitForSecondsRealtime(0.2f);

                SetTime(time, 64);

                yield return new WaitForSecondsRealtime(0.8f);
            }
        }

        /// <summary>
        /// For t = 3725.7, hours is 1 leaving 125.7, minutes 2 leaving 5.7, seconds 5, shown as
        /// 01:02:05.
        /// </summary>
        private void SetTime(float t, int alpha)
        {
            int hours = (int)t / 3600;
            t -= hours * 3600;

            int min = (int)t / 60;
            t -= min * 60;

            int sec = (int)t;

            _output.text = string.Format(Format, _mspace, _mspaceDot, hours, min, sec, alpha);
        }
    }
}
