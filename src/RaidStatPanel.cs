/*
 * Draws a stat bar with a label and an optional fill image, and plays a pop-in reveal.
 * InitAnimation must run first: it shrinks the panel to zero and covers it in white. Animation
 * then scales the panel in, plays the quest-complete sound and fades the white cover away.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace AlvoRo
{
    public class RaidStatPanel : MonoBehaviour
    {
        [SerializeField] Image filledBar;
        [SerializeField] TextMeshProUGUI barValue;
        [SerializeField] Image _whiteFade;

        /// <summary>
        /// Uses cur/max as the label, so 3 and 5 show 3/5 with a fill of 0.6.
        /// </summary>
        public void InitBar(int cur, int max)
        {
            InitBar(cur + "/" + max, cur, max);
        }

        public void InitBar(string text, int cur, int max)
        {
            barValue.text = text;
            if (filledBar != null)
            {
                filledBar.fillAmount = (float)cur / max;
            }
        }

        public IEnumerator Animation()
        {
            var rect = GetComponent<RectTransform>();

            yield return rect.DOScale(new Vector3(0.1f, 0.1f, 1), 0.1f).WaitForCompletion();
            yield return rect.DOScaleX(1, 0.15f).WaitForCompletion();
            SoundManager.Instance.QuestComplete();
            rect.DOScaleY(1, 0.15f).WaitForCompletion();

            yield return _whiteFade.DOFade(0, 0.4f).WaitForCompletion();
        }

        public void InitAnimation()
        {
            var rect = GetComponent<RectTransform>();
            _whiteFade.color = Color.white;
            rect.localScale = new Vector3(0, 0, 1);
        }
    }
}
