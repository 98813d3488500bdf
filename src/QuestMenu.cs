/*
 * Shows the current quests in a fixed set of panels and lets the player claim rewards. Panels are
 * filled in order from ActualQuests at start and after each claim, so there must be at least as
 * many panels as quests.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AlvoRo {
	public class QuestMenu : CommonMenu
	{
		[SerializeField] private Button buttonOk;
		[SerializeField] private Button altBackButton;
		[SerializeField] private QuestPanel[] questPanels;

		public override bool HiddenCloseButton => true;

		private void Start()
		{
			buttonOk.onClick.AddListener(OnCloseButtonClick);
			altBackButton.onClick.AddListener(OnCloseButtonClick);
			foreach (QuestPanel questPanel in questPanels)
			{
				questPanel.OnRewardGained += OnRewardGained;
			}
			int slot = 0;
			foreach (Quest actualQuest in SingletonSettings<Quests>.Instance.ActualQuests)
			{
				questPanels[slot++].Init(actualQuest);
			}
		}

		private void OnRewardGained(Quest quest)
		{
			// Grants the reward first, then refills the panels from the updated quest list.
			SingletonSettings<Quests>.Instance.GainRewardForQuest(quest);
			int slot = 0;
			foreach (Quest actualQuest in SingletonSettings<Quests>.Instance.ActualQuests)
			{
				questPanels[slot++].Init(actualQuest);
			}
		}

		public override void OnEnterPressed()
		{
			base.OnEnterPressed();
			// Enter claims the first completed quest, one per press, and closes the menu only when
			// no quest is completed.
			QuestPanel questPanel = questPanels.FirstOrDefault(x => x.IsQuestCompleted);
			if (questPanel == null)
			{
				OnCloseButtonClick();
			}
			else
			{
				questPanel.OnButtonClicked();
			}
		}
	}
}
