/*
 * Tracks which monster types are unlocked and which have been viewed, and looks up monster
 * definitions and double-shell pairings loaded from JSON. Both sets are lists of enum values,
 * saved under separate PlayerPrefs keys as encrypted, space-separated integers. LoadData restores
 * both lists and then adds the fixed starting monsters, so those count as unlocked even on a first
 * run. Random pickers draw from all definitions, from unlocked types minus an exclusion list, or
 * from the three slime colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    public class Monsters : SingletonSettings<Monsters>
    {
        private readonly List<MonsterType> _unlockedMonsters = new List<MonsterType>();
        private readonly List<MonsterType> _viewedMonsters = new List<MonsterType>();
        /// <summary>
        /// Added to the unlocked list in memory on every load; they reach storage only when a later
        /// Unlock saves.
        /// </summary>
        private readonly MonsterType[] _initialMonsters =
        {
            MonsterType.Maggot,
            MonsterType.Spider,
            MonsterType.SpiderPoisonous,
            MonsterType.Ghost,
            MonsterType.Ghoul,
            MonsterType.Zombie
        };

        [JsonProperty("Monsters")] List<Monster> _monsters;

        public Monster this[MonsterType type]
        {
            get
            {
                // First throws InvalidOperationException when no definition has this type.
                return _monsters.First(x => x.Type == type);
            }
        }

        public Monster this[string type]
        {
            get
            {
                return this[(MonsterType)Enum.Parse(typeof(MonsterType), type)];
            }
        }

        /// <summary>
        /// Maps a monster type to its double-shell counterpart; GetDoubleShell throws
        /// KeyNotFoundException for an unmapped type.
        /// </summary>
        [JsonProperty("DoubleShell")] Dictionary<MonsterType, MonsterType> _doubleShell;

        private const string EncryptionPassword = "<encryption-password>";

        public bool IsMonsterViewed(MonsterType monster)
        {
            return _viewedMonsters.Contains(monster);
        }

        public void MakeMonsterViewed(MonsterType monster)
        {
            // There is no duplicate check, so viewing a monster twice stores it twice without
            // changing IsMonsterViewed, and each call rewrites the saved list.
            _viewedMonsters.Add(monster);
            SaveViewedMonsters();
        }

        public void Unlock(MonsterType monster)
        {
            // None is never stored, and an already unlocked type causes no save.
            if (monster == MonsterType.None)
            {
                return;
            }

            if (!_unlockedMonsters.Contains(monster))
            {
                _unlockedMonsters.Add(monster);
                Save();
            }
        }

        public void UnlockAll()
        {
            foreach (var monster in _monsters)
            {
                if (IsMonsterLocked(monster.Type))
                {
                    Unlock(monster.Type);
                }
            }
        }

        public List<MonsterType> GetAvailableMonsters()
        {
            // Returns a copy, so callers cannot change the unlocked set through it.
            return _unlockedMonsters.ToList();
        }

        public Monster GetRandomMonster()
        {
            return _monsters.GetRandomElement();
        }

        public bool IsMonsterLocked(MonsterType monster)
        {
            return !_unlockedMonsters.Contains(monster);
        }

        public MonsterType GetRandomUnlockedMonsterWithout(List<MonsterType> except)
        {
            var monsters = _unlockedMonsters.Where(x => !except.Contains(x)).ToList();
            return monsters.GetRandomElement();
        }

        public MonsterType GetDoubleShell(MonsterType monster)
        {
            return _doubleShell[monster];
        }

        public MonsterType GetRandomSlime()
        {
            var monsters = new List<MonsterType> { MonsterType.SlimeBlue, MonsterType.SlimeGreen, MonsterType.SlimeRed };
            return monsters.GetRandomElement();
        }

        private void Save()
        {
            // Stored as enum integers joined by spaces, so values 3 and 7 become "3 7" before
            // encryption; LoadData splits on spaces to read them back.
            var data = _unlockedMonsters.Select(l => ((int)l).ToString());
            PlayerPrefs.SetString("Monsters.data", B64X.Encrypt(string.Join(" ", data.ToArray()), EncryptionPassword));
        }

        private void SaveViewedMonsters()
        {
            var data = _viewedMonsters.Select(l => ((int)l).ToString());
            PlayerPrefs.SetString("Monsters.data2", B64X.Encrypt(string.Join(" ", data.ToArray()), EncryptionPassword));
        }

        protected override void LoadData()
        {
            var data = PlayerPrefs.GetString("Monsters.data", string.Empty);
            if (!string.IsNullOrEmpty(data))
            {
                data = B64X.Decrypt(data, EncryptionPassword);
                // Convert.ToInt32 throws FormatException on any token that is not an integer.
                _unlockedMonsters.AddRange(data.Split(' ').Select(l => (MonsterType)Convert.ToInt32(l)).ToArray());
            }

            LoadViewedMonsters();

            // Starting monsters go in after the saved ones, skipping any already present.
            foreach (var monster in _initialMonsters)
            {
                if (!_unlockedMonsters.Contains(monster))
                {
                    _unlockedMonsters.Add(monster);
                }
            }
        }

        private void LoadViewedMonsters()
        {
            var data = PlayerPrefs.GetString("Monsters.data2", string.Empty);
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            data = B64X.Decrypt(data, EncryptionPassword);
            _viewedMonsters.AddRange(data.Split(' ').Select(l => (MonsterType)Convert.ToInt32(l)).ToArray());
        }
    }
}
