using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// A reward slot of the level-complete menu: its icons spin, then it shows one reward, and a
    /// click on it picks the reward.
    /// </summary>
    public class LevelCompleteSlot : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _icon;
        [SerializeField] private CanvasGroup _canvasGroup;

        public event Action<LevelCompleteSlot> OnSlotClicked = s => { };

        public Button Button => _button;

        public bool IsAnimationActive { get; set; }

        public Transform IconTransform => _icon.transform;

        private void Awake()
        {
            _button.onClick.AddListener(() =>
            {
                if (!IsAnimationActive)
                {
                    OnSlotClicked(this);
                }
            });
        }

        /// <summary>
        /// Flicks through the item icons, skipping the excluded ones, and stops on the final item.
        /// </summary>
        public IEnumerator ProcessRotateIcons(float duration, ItemType finalItem, string[] excludedIconIds)
        {
            List<string> icons = Enum.GetValues(typeof(ItemType)).Cast<ItemType>()
                .Where(x => x != ItemType.None)
                .Select(IconId)
                .Where(x => excludedIconIds == null || !excludedIconIds.Contains(x))
                .ToList();
            for (float time = 0; time < duration; time += 0.1f)
            {
                _icon.sprite = Sprites.GetSprite(icons.GetRandomElement());
                yield return new WaitForSeconds(0.1f);
            }

            _icon.sprite = Sprites.GetSprite(IconId(finalItem));
        }

        /// <summary>
        /// The slot settles with a little bounce.
        /// </summary>
        public IEnumerator ProcessRollSlot()
        {
            yield return transform.DOScale(1.1f, 0.1f).SetLoops(2, LoopType.Yoyo).WaitForCompletion();
        }

        public void HideSlot()
        {
            _canvasGroup.DOFade(0, 0.25f);
        }

        /// <summary>
        /// Shows the reward that was picked.
        /// </summary>
        public IEnumerator ProcessSelectReward(ItemType item)
        {
            _icon.sprite = Sprites.GetSprite(IconId(item));
            yield return transform.DOScale(1.25f, 0.2f).SetLoops(2, LoopType.Yoyo).WaitForCompletion();
        }

        private static string IconId(ItemType item) => "item_" + item.ToString().ToLower();

        private void OnDestroy()
        {
            OnSlotClicked = s => { };
        }
    }
}
