/*
 * Health bar whose width follows a CommonAvatar's health ratio against its parent's width.
 * SetModel subscribes to health changes, sets the initial ratio and passes the same avatar to the
 * poison and white bars among its children, if those exist. Later health events set the ratio from
 * the current and maximum values.
 */
using UnityEngine;

namespace AlvoRo
{
    public class HealthBar : BaseBar<CommonAvatar>
    {
        private PoisonBar _poisonBar;
        private WhiteBar _whiteBar;

        protected override void Awake()
        {
            base.Awake();
            // Inactive children are searched too, so sub-bars that start hidden are still found.
            _poisonBar = GetComponentInChildren<PoisonBar>(true);
            _whiteBar = GetComponentInChildren<WhiteBar>(true);
        }

        public override void SetModel(CommonAvatar model)
        {
            base.SetModel(model);
            // The model is dereferenced here, so SetModel needs a non-null avatar.
            SetRatio(model.HealthRatio);

            if (_poisonBar != null)
            {
                _poisonBar.SetModel(model);
            }

            if (_whiteBar != null)
            {
                _whiteBar.SetModel(model);
            }
        }

        private void OnHealthChanged(int newValue, int maxValue)
        {
            // For example, 30 of 120 health gives a ratio of 0.25.
            SetRatio((float)newValue / maxValue);
        }

        protected override float GetMaxWidth()
        {
            return ((RectTransform)Transform.parent).rect.width;
        }

        protected override void Subscribe()
        {
            if (Model == null)
            {
                return;
            }

            // Removes any earlier handler so it is not added twice.
            Unsubscribe();
            Model.CurrentHealthChanged += OnHealthChanged;
        }

        protected override void Unsubscribe()
        {
            if (Model == null)
            {
                return;
            }

            Model.CurrentHealthChanged -= OnHealthChanged;
        }
    }
}
