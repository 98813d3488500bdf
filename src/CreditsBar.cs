/*
 * Shows the player's credits in two labels: an animated one that counts toward each new value and
 * a "real" one that holds a string of nines with as many digits as the value. It reads the Credits
 * singleton at Start and updates on each Changed event. Small changes are written straight to both
 * labels; larger ones run a half-second count tween, and the real label takes the new value either
 * at once on a rise or when the tween is killed. Both labels group digits in threes with spaces.
 */
using DG.Tweening;
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class CreditsBar : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _animatedMoney;
        [SerializeField] private TextMeshProUGUI _realMoney;

        /// <summary>
        /// Last value shown by the animated label; the tween starts from here and the size of each
        /// change is measured against it.
        /// </summary>
        private int _prevAnimatedValue;
        private int _prevRealValue;
        private Tweener _tween;

        public RectTransform Transform { get; set; }
        public RectTransform CreditsTransform { get; private set; }

        private void Awake()
        {
            Transform = GetComponent<RectTransform>();
            // Takes the last Image among all children, inactive ones included.
            CreditsTransform = GetComponentsInChildren<Image>(true).Last().GetComponent<RectTransform>();
        }

        private void Start()
        {
            Singleton<Credits>.Instance.Changed += OnCreditsChanged;
            SetRealText(Singleton<Credits>.Instance.Value);
            SetAnimatedText(Singleton<Credits>.Instance.Value);
        }

        private void OnDestroy()
        {
            _tween.SafeKill();

            if (Singleton<Credits>.Instance != null)
            {
                Singleton<Credits>.Instance.Changed -= OnCreditsChanged;
            }
        }

        private void OnCreditsChanged(int newValue, int delta)
        {
            // The gain sound plays only for increases and only while the bar is active in the
            // hierarchy.
            if (delta > 0 && gameObject.activeInHierarchy)
            {
                SoundManager.Instance.MoneyGain();
            }

            // Stops any running count so the new one starts from the value currently shown.
            _tween.SafeKill();

            // A change of at most 1 from the shown value is written at once; for example, going
            // from 100 to 101 sets both labels with no tween.
            if (Mathf.Abs(newValue - _prevAnimatedValue) <= 1)
            {
                SetRealText(newValue);
                SetAnimatedText(newValue);
            }
            else
            {
                // On a rise the real label grows at once; on a fall it keeps its old digit count
                // until the tween is killed.
                if (_prevRealValue < newValue)
                {
                    SetRealText(newValue);
                }

                // Counts the animated label from its current value to the new one over 0.5s;
                // OnKill also fires when the tween is stopped early, so the real label still ends
                // at newValue.
                _tween = DOTween
                    .To(() => _prevAnimatedValue, SetAnimatedText, newValue, 0.5f)
                    .SetEase(Ease.InOutQuart)
                    .OnKill(() => SetRealText(newValue));
            }
        }

        private void SetAnimatedText(int newValue)
        {
            _prevAnimatedValue = newValue;
            _animatedMoney.text = FormatMoney(newValue);
        }

        private void SetRealText(int newValue)
        {
            _prevRealValue = newValue;
            _realMoney.text = FormatMoney(GetPlaceholder(newValue));
        }

        private string FormatMoney(int val)
        {
            var s = val.ToString(CultureInfo.InvariantCulture);
            // One space per full group of three after the first digit: 1234567 has 7 digits, so 2
            // spaces and 9 characters.
            var res = new char[(s.Length - 1) / 3 + s.Length];

            var current = 0;
            for (var i = 0; i < s.Length; i++)
            {
                // A space goes before each digit whose remaining count is a multiple of three, so
                // 1234567 becomes "1 234 567".
                if ((s.Length - i) % 3 == 0 && i != 0)
                {
                    res[current++] = ' ';
                }

                res[current++] = s[i];
            }

            return new string(res);
        }

        private int GetPlaceholder(int input)
        {
            // Digit count from the base-10 logarithm: 1234 gives 3.09, truncated to 3, plus 1 is
            // 4.
            var digitCount = (int)Math.Log10(input) + 1;

            var result = 0;

            for (var i = 0; i < digitCount; i++)
            {
                // Adds 9, 90, 900 and so on, one per digit, so 4 digits give 9999.
                result += (int)(Math.Pow(10, i) * 9);
            }

            return result;
        }
    }
}
