/*
 * Perk cooldown indicator for a Battle. It fills an image by how far the skill cooldown has
 * progressed, and its border pulses in a loop while the perk can be used. SetModel(Battle)
 * subscribes to the battle's cooldown and skill-repeat events, then stores the battle's RaidData,
 * from which each update reads the cooldown values. A repeated skill shows a floating label at the
 * perk background.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class PerkBar : BaseBar<Battle>
    {
        [SerializeField] private UnityEngine.UI.Image _perkImage;
        [SerializeField] private UnityEngine.UI.Image _perkBorderImage;
        [SerializeField] private UnityEngine.UI.Image _perkBackgroundImage;

        private RaidData _raidData;

        public override void SetModel(Battle model)
        {
            base.SetModel(model);
            // RaidData is not a Battle, so this call picks the RaidData overload, which stores the
            // data and draws the first state.
            SetModel(model.RaidData);
        }

        public void SetModel(RaidData raidData)
        {
            _raidData = raidData;
            // Updates the display at once so it does not wait for the first cooldown event.
            OnSkillCooldownUpdated();
        }

        protected override float GetMaxWidth()
        {
            // Kept for the base class; with SetRatio overridden below, the width is never changed.
            return Transform.rect.width;
        }

        protected override void Subscribe()
        {
            if (Model == null)
            {
                return;
            }

            Unsubscribe();
            Model.SkillCooldownUpdated += OnSkillCooldownUpdated;
            Model.OnSkillRepeated += OnSkillRepeated;
        }

        protected override void Unsubscribe()
        {
            if (Model == null)
            {
                return;
            }
           
            Model.SkillCooldownUpdated -= OnSkillCooldownUpdated;
            Model.OnSkillRepeated -= OnSkillRepeated;
        }

        protected override void SetRatio(float ratio)
        {
            Ratio = ratio;
            // The ratio is shown as the image's fill amount, not as a width.
            _perkImage.fillAmount = ratio;
        }

        private void OnSkillCooldownUpdated()
        {
            // Shows progress, not remaining time: 3 of 12 turns left gives 1 - 0.25 = 0.75 filled.
            SetRatio(1f - (float)_raidData.CurrentSkillCooldown / _raidData.MaxSkillCooldown);

            if (_raidData.CanUsePerk)
            {
                // Both branches kill existing tweens first, so repeated updates never stack pulse
                // loops.
                _perkBorderImage.DOKill();
                _perkBorderImage.color = new Color(1, 1, 1, 0);
                // Pulses the border from transparent to opaque over one second, back and forth
                // with no end (-1 loops).
                _perkBorderImage.DOFade(1f, 1f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                _perkBorderImage.DOKill();
                _perkBorderImage.color = new Color(1, 1, 1, 0);
            }
        }

        private void OnSkillRepeated()
        {
            FxLabelManager.Instance.ShowSkillRepeat(_perkBackgroundImage.transform.position);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // The infinite pulse is stopped when the bar is disabled.
            _perkBorderImage.DOKill();
        }

        public void Refresh()
        {
            // Does nothing until a RaidData has been set.
            if (_raidData != null)
            {
                OnSkillCooldownUpdated();
            }
        }
    }
}
