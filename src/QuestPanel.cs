/*
 * Shows one quest as a list entry. While the quest is open, the entry shows its description,
 * progress bar and target icon; once it is complete, it shows an animated reward icon. Init fills
 * every part from a quest and can be called again for another quest, destroying the previous
 * reward animation. Clicking a completed panel disables the button, flashes a white overlay,
 * removes the reward animation and raises OnRewardGained with the finished quest.
 * GetQuestDescription is static, so other screens build the same localized text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

namespace AlvoRo
{
    public class QuestPanel : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check when nobody has
        /// subscribed.
        /// </summary>
        public event Action<Quest> OnRewardGained = (a) => { };

        #endregion

        #region Editor fields
   
        [SerializeField] private Button button;
        
        [SerializeField] private TextMeshProUGUI questDesc;
        [SerializeField] private TextMeshProUGUI progressText;
        [SerializeField] private TextMeshProUGUI rewardValue;

        [SerializeField] private GameObject progress;

        [SerializeField] private Image panelBodyImage;
        [SerializeField] private Image rewardIcon;
        [SerializeField] private Image whitefade;
        
        [SerializeField] private Image progressFilled;

        [SerializeField] private FxAnimatedItem fxAnimatedItem;

        [SerializeField] private Sprite completedQuestPanelSprite;
        [SerializeField] private Sprite notCompletedQuestPanelSprite;

        [SerializeField] private Sprite goldboxSprite;
        [SerializeField] private Sprite creditsSprite;

        [SerializeField] private Sprite boxSprite;
        [SerializeField] private Sprite upgradeSprite;
        [SerializeField] private Sprite passSectorSprite;

        [SerializeField] private Sprite sendSpaceshipSprite;
        [SerializeField] private Sprite corpseSprite;
        [SerializeField] private Sprite useSpecialPerkSprite;
        [SerializeField] private Sprite sellWeaponsSprite;
        [SerializeField] private Sprite upgradeSpaceshipSprite;

        [SerializeField] private SpriteHolder monsterSpHolder;
        [SerializeField] private SpriteHolder itemSpHolder;

        [SerializeField] private GameObject completedText;

        #endregion

        #region Vars

        private Quest currentQuest;
        /// <summary>
        /// Reward animation created by the last Init for a completed quest, kept so the next Init
        /// or a claim can destroy it.
        /// </summary>
        private FxAnimatedItem animatedItemInst;

        public bool IsQuestCompleted
        {
            get { return currentQuest != null && currentQuest.IsCompleted; }
        }

        #endregion

        /// <summary>
        /// Formats the localized template quest.&lt;type in lower case&gt; with MaxProgress as {0}.
        /// For kill quests, TargetType is read as a MonsterType and its localized monster name is
        /// passed as {1}.
        /// </summary>
        public static string GetQuestDescription(Quest quest)
        {
            if (quest.Type == QuestType.KillMonster)
            {
                var monstername = Singleton<LocalizationManager>.Instance.Get("monster." + ((MonsterType)quest.TargetType).ToString().ToLower());
                return string.Format(Singleton<LocalizationManager>.Instance.Get("quest." + quest.Type.ToString().ToLower()), quest.MaxProgress, monstername);
            }

            return string.Format(Singleton<LocalizationManager>.Instance.Get("quest." + quest.Type.ToString().ToLower()), quest.MaxProgress);
        }

        private void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        public void Init(Quest quest)
        {
            currentQuest = quest;

            questDesc.text = GetQuestDescription(quest);

            progress.SetActive(!quest.IsCompleted);
            progressText.text = quest.CurrentProgress + "/" + quest.MaxProgress;
            // The float cast avoids integer division, so 3 of 10 fills 0.3 instead of 0.
            progressFilled.fillAmount = (float)quest.CurrentProgress/quest.MaxProgress;

            completedText.SetActive(quest.IsCompleted);
                
            // Only completed quests are clickable, and OnButtonClicked treats a disabled button as
            // already claimed.
            button.enabled = quest.IsCompleted;

            // Destroying the old instance keeps repeated Init calls from stacking reward
            // animations on the icon.
            if (animatedItemInst != null)
            {
                Destroy(animatedItemInst.gameObject);
            }

            if (quest.IsCompleted)
            {
                panelBodyImage.sprite = completedQuestPanelSprite;

                // A reward of -1 shows the gold box sprite centred at y 0 with no amount. Any
                // other reward shows the credits sprite raised to y 3 above the amount text.
                if (quest.Reward == -1)
                {
                    rewardIcon.sprite = goldboxSprite;
                    rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x, 0, 0);
                    rewardValue.gameObject.SetActive(false);
                }
                else
                {
                    rewardIcon.sprite = creditsSprite;

                    rewardValue.gameObject.SetActive(true);
                    rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x, 3, 0);
                    rewardValue.text = quest.Reward.ToString();
                }

                // The animated copy is parented to the icon with its local transform kept, placed
                // first among the icon's children and given the same sprite. The icon itself then
                // becomes fully transparent, so only the animation shows.
                var animatedRewardIcon = Instantiate(fxAnimatedItem);
                animatedRewardIcon.transform.SetParent(rewardIcon.transform, false);
                animatedRewardIcon.transform.SetAsFirstSibling();
               
                animatedRewardIcon.itemIcon.sprite = rewardIcon.sprite;
          
                animatedItemInst = animatedRewardIcon;
                animatedRewardIcon.Animate();

                rewardIcon.color = new Color(0, 0, 0, 0);
            }
			else
            {
                // Restores the opacity that an earlier completed Init may have cleared, since the
                // same panel is reused.
                rewardIcon.color = new Color(1,1,1,1);

                rewardIcon.transform.localPosition = new Vector3(rewardIcon.transform.localPosition.x, 0, 0);
                rewardValue.gameObject.SetActive(false);

                // Open quests show their target: a unit_<monster> sprite, the sprite of the item
                // for the ammo type, or a fixed sprite per type. A type with no case keeps
                // whatever sprite the icon last had.
                switch (quest.Type)
                {
                    case QuestType.KillMonster:
                        {
                            rewardIcon.sprite = monsterSpHolder.GetSprite("unit_" + ((MonsterType)quest.TargetType).ToString().ToLower());
                        }
                        break;

                    case QuestType.UseSpecialPerk:
                        rewardIcon.sprite = useSpecialPerkSprite;
                        break;

                    case QuestType.GatherCredits:
                        rewardIcon.sprite = creditsSprite;
                        break;

                    case QuestType.SellWeapons:
                        rewardIcon.sprite = sellWeaponsSprite;
                        break;

                    case QuestType.GatherAmmo:
                        {
                            rewardIcon.sprite = itemSpHolder.GetSprite("item_" + SingletonSettings<Items>.Instance.GetItemByAmmoType((AmmoType)quest.TargetType).Type.ToString().ToLower());
                        }
                        break;

                    case QuestType.DestroyBox:
                        {
                            rewardIcon.sprite = boxSprite;
                        }
                        break;

                    case QuestType.UpgradeMercenarie:
                    {
                        rewardIcon.sprite = upgradeSprite;
                    }
                    break;

                    case QuestType.PassSector:
                    {
                        rewardIcon.sprite = passSectorSprite;
                    }
                    break;

                    case QuestType.SearchCorpse:
                    {
                        rewardIcon.sprite = corpseSprite;
                    }
                    break;

                    case QuestType.UpgradeSpaceship:
                    {
                        rewardIcon.sprite = upgradeSpaceshipSprite;
                    }
                    break;

                    case QuestType.SendSpaceship:
                    {
                        rewardIcon.sprite = sendSpaceshipSprite;
                    }
                    break;
                }
            }

            // Sized after the sprite is picked, so the icon takes that sprite's native size.
            rewardIcon.SetNativeSize();
            StartCoroutine(DelayedTutorialCheck());
        }

        /// <summary>
        /// Waits two frames, then anchors tutorial_5 to this panel, but only when the quest is
        /// completed and the tutorial manager allows it.
        /// </summary>
        private IEnumerator DelayedTutorialCheck()
        {
            yield return null;
            yield return null;

            if (IsQuestCompleted && TutorialManager.CanShowTutorial("tutorial_5"))
            {
                TutorialManager.Instance.ShowTutorial("tutorial_5", GetComponent<RectTransform>());
            }
        }

        public void OnButtonClicked()
        {
            // One claim at a time: the next Init enables the button again.
            if (!button.enabled)
                return;
            button.enabled = false;
            StartCoroutine(ProcessAnimateNewQuest());
        }

        /// <summary>
        /// Flying credits start at the icon only for credit rewards. The overlay then fades in over
        /// 0.08 s, and while it covers the panel the reward animation is destroyed, the body sprite
        /// is reset and OnRewardGained is raised.
        /// </summary>
        private IEnumerator ProcessAnimateNewQuest()
        {
            if (currentQuest.Reward != -1)
            {
                var pos = rewardIcon.transform.position;
                FlyingObjsManager.Instance.SpawnCredits(pos, 3);
            }

            yield return whitefade.DOFade(1f, 0.08f).WaitForCompletion();

            if (animatedItemInst != null)
            {
                Destroy(animatedItemInst.gameObject);
            }

            panelBodyImage.sprite = notCompletedQuestPanelSprite;
            OnRewardGained(currentQuest);

            // The overlay collapses vertically and is then reset to full scale with almost zero
            // alpha, so the next claim can fade it in again.
            yield return whitefade.transform.DOScaleY(0f, 0.1f).WaitForCompletion();

            whitefade.color = new Color(1f, 1f, 1f, (1f/255f));
            whitefade.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
