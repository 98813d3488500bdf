/*
 * Tracks the player's remaining hearts, a counter kept in PlayerPrefs whose starting value and
 * infection thresholds come from JSON settings. An ended raid can cost one heart, and once the
 * count reaches zero or less the game is completed as lost. The percentage of hearts left maps to
 * one of four infection stages.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    public class HeartController : SingletonSettings<HeartController>
    {
        public event Action<int> HeartChanged = (a) => {};
        private const string HeartKey = "Heart";
        private GameObject _panelPrefab;
        [JsonProperty("InitialHeart")] private int _initialHeart;

        [JsonProperty("Stage1")] private int _stage1;

        [JsonProperty("Stage2")] private int _stage2;

        [JsonProperty("Stage3")] private int _stage3;
        
        protected override void LoadData()
        {
            // Loaded here so AddHeartPanel can instantiate it later.
            _panelPrefab = Resources.Load<GameObject>("Prefabs/Heartpanel");
            base.LoadData();
            GameManager.Instance.RaidEnded += OnRaidEnded;
        }

        private void OnRaidEnded(bool victory)
        {
            RaidData raidData = GameManager.Instance.GetRaidData();
            // Any loss costs a heart; a win costs one too unless it is a non-farm raid on the last
            // level.
            if (!victory || raidData == null || raidData.IsFarm || raidData.LevelNumber != WorldMapSettings.LastNodeIndex)
            {
                Heart--;
            }
        }

        public int Heart
        {
            get
            {
                // Until a value is saved, the JSON starting count is returned.
                return PlayerPrefs.GetInt(HeartKey, _initialHeart);
            }
            set {
                // The write, the event and the game-over check run only on an actual change.
                if (Heart != value)
                {
                    PlayerPrefs.SetInt(HeartKey, value);
                    HeartChanged(value);
                    if (value <= 0)
                    {
                        GameManager.Instance.CompleteGame(false);
                    }
                }
            }
        }

        /// <summary>
        /// Integer percent, truncated: 7 of 10 hearts gives 70.
        /// </summary>
        public int HeartPercent => (int) (Heart * 100f / _initialHeart);

        public float HeartRatio => (float) Heart / _initialHeart;

        public bool IsAlive => Heart > 0;

        public int InfectionStage
        {
            get
            {
                int stage;
                int percent = HeartPercent;
                // Thresholds are tested from stage 1 down and the first one reached wins; with 75,
                // 50 and 25, 60 percent gives stage 2 and 10 percent gives stage 4.
                if (percent >= _stage1)
                {
                    stage = 1;
                }
                else if (percent >= _stage2)
                {
                    stage = 2;
                }
                else if (percent >= _stage3)
                {
                    stage = 3;
                }
                else
                {
                    stage = 4;
                }

                return stage;
            }
        }

        public void AddHeartPanel(Transform target)
        {
            // Passing false keeps the prefab's local position, rotation and scale under the
            // target.
            Instantiate(_panelPrefab, target, false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Replacing the event with an empty handler drops all subscribers after destruction.
            HeartChanged = (a) => {};
        }
    }
}
