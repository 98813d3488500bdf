/*
 * Runs three quests in fixed slots, each stored as JSON in PlayerPrefs. LoadData restores the
 * slots, fills empty ones, and subscribes to credit and ammo events. Progress then arrives through
 * RegisterEvent, RegisterMonsterKill and those handlers into Register, which advances every
 * matching slot and saves it. Claiming a completed quest pays its reward and replaces it with a
 * new copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Three quests run at once, each kept under "Quests.data1".."Quests.data3". A claimed quest
    /// gives way to a new one from the settings' list.
    /// </summary>
    public class Quests : SingletonSettings<Quests>
    {
        private const int Slots = 3;

        [JsonProperty("Quests")] private List<Quest> _templates = new List<Quest>();

        /// <summary>
        /// Slots hold copies of the templates, so progress never changes the templates.
        /// </summary>
        private readonly Quest[] _actual = new Quest[Slots];

        public event Action<Quest> OnQuestCompleted = q => { };

        public IEnumerable<Quest> ActualQuests => _actual;

        public void RegisterEvent(QuestType type, int amount) => Register(type, -1, amount);

        public void RegisterMonsterKill(MonsterType monster) => Register(QuestType.KillMonster, (int)monster, 1);

        public void GainRewardForQuest(Quest quest)
        {
            // Found by reference, so only a quest object now in a slot can be claimed. A second
            // claim of the same object finds it already replaced.
            var slot = Array.IndexOf(_actual, quest);
            if (slot < 0 || !quest.IsCompleted)
            {
                return;
            }

            if (quest.Reward == -1)
            {
                Singleton<GlobalInventory>.Instance.GoldBoxes++;
            }
            else
            {
                Singleton<Credits>.Instance.Value += quest.Reward;
            }

            Singleton<StatManager>.Instance.TotalQuests++;
            _actual[slot] = NewQuest();
            Save(slot);
        }

        private void Register(QuestType type, int target, int amount)
        {
            for (int i = 0; i < Slots; i++)
            {
                var quest = _actual[i];
                // A non-positive amount skips every slot, so spending credits (a negative delta)
                // never counts toward GatherCredits.
                if (amount <= 0 || !quest.Matches(type, target))
                {
                    continue;
                }

                // Clamped to the maximum. Example: MaxProgress 10, progress 8 and amount 5 give
                // 10, which completes the quest.
                quest.CurrentProgress = Math.Min(quest.CurrentProgress + amount, quest.MaxProgress);
                Save(i);
                // Matches rejects completed quests, so completion fires once per quest.
                if (quest.IsCompleted)
                {
                    SteamAchievements.Instance.RegisterQuestComplete();
                    OnQuestCompleted(quest);
                }
            }
        }

        /// <summary>
        /// A random quest from the list, of a type that no running quest has, when there is one.
        /// </summary>
        private Quest NewQuest()
        {
            // When called from GainRewardForQuest, the claimed quest is still in its slot, so its
            // type is also excluded from the draw.
            var fresh = _templates.Where(t => _actual.All(a => a == null || a.Type != t.Type)).ToList();
            // If every template's type is already running, the draw uses all templates.
            return (fresh.Count > 0 ? fresh : _templates).GetRandomElement().Copy();
        }

        private void Save(int slot) => PlayerPrefs.SetString("Quests.data" + (slot + 1), JsonConvert.SerializeObject(_actual[slot]));

        protected override void LoadData()
        {
            for (int i = 0; i < Slots; i++)
            {
                var data = PlayerPrefs.GetString("Quests.data" + (i + 1), string.Empty);
                // A missing or empty key leaves the slot null, to be filled by the next loop.
                _actual[i] = string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<Quest>(data);
            }

            // Runs after all slots are loaded, so NewQuest sees every loaded type.
            for (int i = 0; i < Slots; i++)
            {
                if (_actual[i] == null)
                {
                    _actual[i] = NewQuest();
                    Save(i);
                }
            }

            Singleton<Credits>.Instance.Changed += OnCreditsChanged;
            Singleton<GlobalInventory>.Instance.AmmoAdded += OnAmmoAdded;
        }

        private void OnCreditsChanged(int value, int delta) => RegisterEvent(QuestType.GatherCredits, delta);

        private void OnAmmoAdded(AmmoType type, int count) => Register(QuestType.GatherAmmo, (int)type, count);

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Replacing the handler drops all subscribers.
            OnQuestCompleted = q => { };
        }
    }
}
