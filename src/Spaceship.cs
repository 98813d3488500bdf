using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The spaceship is upgraded with credits paid in, one level per threshold of Levels. Sent
    /// exploring, it comes back after ExplorationRaids raids with the loot of its level. Its state is
    /// kept under "SpaceshipData".
    /// </summary>
    public class Spaceship : SingletonSettings<Spaceship>
    {
        private const string Key = "SpaceshipData";

        [JsonProperty("Levels")] private List<int> _levels = new List<int>();
        [JsonProperty("ExplorationRaids")] private int _explorationRaids;

        private State _state = new State();

        public event Action OnNextLevelGained = () => { };

        public int CurrentLevel => _state.Level;

        /// <summary>
        /// Credits paid towards the next level.
        /// </summary>
        public int CurrentCredits => _state.Credits;

        public int NextLevelCredits => IsLastLevelReached ? BaseCredits : _levels[_state.Level];

        /// <summary>
        /// The price of the last level.
        /// </summary>
        public int BaseCredits => _levels[_levels.Count - 1];

        public bool IsLastLevelReached => _state.Level >= _levels.Count;

        /// <summary>
        /// Raids left until an exploring spaceship comes back; 0 when it is home.
        /// </summary>
        public int OnExplorationEndCounts => _state.RaidsLeft;

        public bool IsRewardReady => _state.RewardReady;

        /// <summary>
        /// Moves credits from the player into the spaceship, levelling it up at each threshold; it
        /// takes no more than the last level needs.
        /// </summary>
        public void AddCredits(int credits)
        {
            var needed = _levels.Skip(_state.Level).Sum() - _state.Credits;
            credits = Math.Min(Math.Min(credits, Singleton<Credits>.Instance.Value), needed);
            if (credits <= 0 || IsLastLevelReached)
            {
                return;
            }

            Singleton<Credits>.Instance.Value -= credits;
            _state.Credits += credits;
            while (!IsLastLevelReached && _state.Credits >= _levels[_state.Level])
            {
                _state.Credits -= _levels[_state.Level];
                _state.Level++;
                SingletonSettings<Quests>.Instance.RegisterEvent(QuestType.UpgradeSpaceship, 1);
                OnNextLevelGained();
            }

            Save();
        }

        public void StartExploration()
        {
            if (CurrentLevel == 0 || _state.RaidsLeft > 0)
            {
                return;
            }

            _state.RaidsLeft = _explorationRaids;
            SingletonSettings<Quests>.Instance.RegisterEvent(QuestType.SendSpaceship, 1);
            Save();
        }

        public void RewardTaken()
        {
            _state.RewardReady = false;
            Save();
        }

        private void OnRaidEnded(bool victory)
        {
            if (_state.RaidsLeft > 0 && --_state.RaidsLeft == 0)
            {
                _state.RewardReady = true;
            }

            Save();
        }

        private void Save() => PlayerPrefs.SetString(Key, JsonConvert.SerializeObject(_state));

        protected override void LoadData()
        {
            var data = PlayerPrefs.GetString(Key, string.Empty);
            _state = string.IsNullOrEmpty(data) ? new State() : JsonConvert.DeserializeObject<State>(data);
            GameManager.Instance.RaidEnded += OnRaidEnded;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            OnNextLevelGained = () => { };
        }

        private class State
        {
            public int Level;
            public int Credits;
            public int RaidsLeft;
            public bool RewardReady;
        }
    }
}
