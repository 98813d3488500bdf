/*
 * White damage bar that shows an avatar's CurrentWhiteBarDamage as a fraction of its maximum
 * health, measured against its grandparent's width. While enabled, a coroutine swaps the middle
 * and border sprites between two sets every 0.1 seconds. The borders are hidden whenever the ratio
 * is zero or less. SetModel subscribes to white bar damage changes and sets the first ratio; later
 * events use the values they carry.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class WhiteBar : BaseBar<CommonAvatar>
    {
        [SerializeField] private Image middle;
        [SerializeField] private Image leftBorder;
        [SerializeField] private Image rightBorder;
        [SerializeField] private Sprite middleSprite1;
        [SerializeField] private Sprite middleSprite2;
        [SerializeField] private Sprite borderSprite1;
        [SerializeField] private Sprite borderSprite2;

        private void OnEnable()
        {
            // A new blink loop starts on each enable.
            StartCoroutine(ProcessBlick());
        }

        /// <summary>
        /// Swaps between the two sprite sets every 0.1s, a full cycle every 0.2s.
        /// </summary>
        private IEnumerator ProcessBlick()
        {
            while (true)
            {
                middle.sprite = middleSprite1;
                leftBorder.sprite = borderSprite1;
                rightBorder.sprite = borderSprite1;
                yield return new WaitForSeconds(0.1f);
                middle.sprite = middleSprite2;
                leftBorder.sprite = borderSprite2;
                rightBorder.sprite = borderSprite2;
                yield return new WaitForSeconds(0.1f);
            }
        }

        protected override void SetRatio(float ratio)
        {
            base.SetRatio(ratio);
            // With a ratio of 0 the bar has no width, and the borders are turned off as well.
            leftBorder.gameObject.SetActive(ratio > 0f);
            rightBorder.gameObject.SetActive(ratio > 0f);
        }

        public override void SetModel(CommonAvatar model)
        {
            base.SetModel(model);
            // For example, 15 white damage against 60 max health gives 0.25.
            SetRatio((float)model.CurrentWhiteBarDamage / model.MaxHealth);
        }

        protected override float GetMaxWidth()
        {
            // Measured against the grandparent, as with the poison bar.
            return ((RectTransform)Transform.parent.parent).rect.width;
        }

        private void OnWhiteBarDamageChanged(int newValue, int maxValue)
        {
            SetRatio((float)newValue / maxValue);
        }

        protected override void Subscribe()
        {
            if (Model == null)
            {
                return;
            }

            // Removes any earlier handler so it is not added twice.
            Unsubscribe();
            Model.WhiteBarDamageChanged += OnWhiteBarDamageChanged;
        }

        protected override void Unsubscribe()
        {
            if (Model == null)
            {
                return;
            }

            Model.WhiteBarDamageChanged -= OnWhiteBarDamageChanged;
        }

    }
}
