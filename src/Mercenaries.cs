/*
 * Keeps the roster of mercenaries built from JSON settings, tracks which one is selected, and
 * saves each mercenary's progress to PlayerPrefs. LoadData must run before any lookup. It builds
 * the type-keyed dictionary from the settings list, then takes one of two paths. On a first run it
 * unlocks Trooper and, if the spaceship has been reached before, reveals every hidden mercenary.
 * Otherwise it applies the saved state to the rebuilt objects. Unlock, LevelUpMerc and
 * RaisePerkUpgraded each raise their event and then rewrite the whole save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using AlvoRo.VisualLogger.Runtime;
using UnityEngine;

namespace AlvoRo
{
    public class Mercenaries : SingletonSettings<Mercenaries>
    {
        /// <summary>
        /// Filled only by LoadData, keyed by each settings entry's Type, and null until then, so
        /// every indexer and query here needs LoadData to have run.
        /// </summary>
        [JsonIgnore] private Dictionary<MercenaryType, Mercenary> _mercenaries;
        /// <summary>
        /// Mercenary definitions read from the JSON key Mercenaries; a repeated Type makes
        /// LoadData's ToDictionary throw ArgumentException.
        /// </summary>
        [JsonProperty("Mercenaries")] List<MercenarySettings> _mercenariesSettings = new List<MercenarySettings>();

        Mercenary _currentMercenary;
        [JsonIgnore]
        public Mercenary this[MercenaryType type]
        {
            get
            {
                // Dictionary lookup, so a type with no settings entry throws KeyNotFoundException.
                return _mercenaries[type];
            }
        }

        [JsonIgnore]
        public Mercenary this[string mercType]
        {
            get
            {
                // Enum.Parse here is case-sensitive and throws ArgumentException for a name that
                // is not a MercenaryType member.
                return this[(MercenaryType)Enum.Parse(typeof(MercenaryType), mercType)];
            }
        }

        [JsonIgnore]
        public Mercenary CurrentMercenary
        {
            get
            {
                return _currentMercenary;
            }
            set
            {
                _currentMercenary = value;
                // Raised on every assignment, even when the same mercenary is assigned again.
                CurrentMercenaryChanged(value);
            }
        }

        private const string EncryptionPassword = "<encryption-password>";
        private const MercenaryType DefaultMercenary = MercenaryType.Trooper;

        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event Action<Mercenary> CurrentMercenaryChanged = a => { };
        public event Action<Perk> PerkUpgraded = a => { };
        public event Action<MercenaryType> OnUnlocked = a => { };
        public event Action<MercenaryType> OnLevelUp = a => { };

        public void NextMercenary()
        {
            var avaliableMercs = _mercenaries.Values.Where(x => x.IsUnlocked && !x.IsHidden).ToList();
            // IndexOf gives -1 when the current mercenary is locked or hidden, so with any
            // mercenary available the selection jumps to the first one; at the last entry nothing
            // changes.
            int currentMercenaryIndex = avaliableMercs.IndexOf(_currentMercenary);

            if (currentMercenaryIndex < avaliableMercs.Count - 1)
                CurrentMercenary = avaliableMercs[currentMercenaryIndex + 1];
        }

        public void PrevMercenary()
        {
            var avaliableMercs = _mercenaries.Values.Where(x => x.IsUnlocked && !x.IsHidden).ToList();
            int currentMercenaryIndex = avaliableMercs.IndexOf(_currentMercenary);

            // There is no wrap-around: at index 0, or at -1 when the current one is not in the
            // list, the selection stays put.
            if (currentMercenaryIndex > 0)
                CurrentMercenary = avaliableMercs[currentMercenaryIndex - 1];
        }

        public List<Mercenary> GetAll()
        {
            return _mercenaries.Values.ToList();
        }

        public List<string> GetHiddenMercenaries()
        {
            return _mercenaries.Values.Where(x => x.IsHidden).Select(x => x.Id).ToList();
        }

        public bool IsMercenarieLocked(MercenaryType mercenaryType) => !this[mercenaryType].IsUnlocked;

        public bool CanBeObtained(MercenaryType mercenaryType) => !this[mercenaryType].IsHidden;

        public void Unlock(MercenaryType mercenaryType)
        {
            Mercenary merc = this[mercenaryType];

            if (merc.IsUnlocked)
            {
                return;
            }

            // The start weapon is equipped only after unlocking, and listeners hear of the unlock
            // before it is saved.
            merc.Unlock();
            EquipStartWeapon(mercenaryType);

            OnUnlocked(mercenaryType);
            Save();

            // Hidden mercenaries count here too; later calls return early above, so only the call
            // that unlocks the last locked mercenary reaches this with all unlocked.
            if (_mercenaries.All(x => x.Value.IsUnlocked))
            {
                SteamAchievements.Instance.RegisterAllMercsOpened();
            }
        }
        
        public void Reveal(MercenaryType mercenaryType)
        {
            Mercenary merc = this[mercenaryType];

            if (merc.IsUnlocked)
            {
                return;
            }

            // Only a locked, hidden mercenary is revealed; Unlock then equips it, saves, and may
            // register the all-unlocked achievement.
            if (!merc.IsHidden)
            {
                return;
            }
            
            merc.Reveal();
            Unlock(mercenaryType);
        }
        
        public bool CanLevelUpMerc(MercenaryType mercenaryType)
        {
            Mercenary merc = this[mercenaryType];
            return merc.IsUnlocked && merc.Level < Mercenary.MaxLevel;
        }

        public void LevelUpMerc(MercenaryType mercenaryType)
        {
            if (!CanLevelUpMerc(mercenaryType))
            {
                return;
            }

            var mercenary = this[mercenaryType];
            mercenary.LevelUp();
            OnLevelUp(mercenaryType);

            Save();
        }

        public Mercenary GetRandomMercenaryToUnlock()
        {
            // Candidates are visible mercenaries that are still locked or still below
            // Mercenary.MaxLevel; hidden ones are never offered.
            var mercenaries = _mercenaries.Values.Where(x => !x.IsHidden && (!x.IsUnlocked || CanLevelUpMerc(x.Type))).ToList();
            return mercenaries.GetRandomElement();
        }

        public void UnlockAll()
        {
            // Each pass unlocks every locked mercenary, hidden ones included, or raises an
            // unlocked one by a level (skipped at MaxLevel), so repeated calls keep levelling;
            // each change saves separately.
            foreach (Mercenary merc in _mercenaries.Values)
            {
                if (merc.IsUnlocked)
                {
                    LevelUpMerc(merc.Type);
                }
                else
                {
                    Unlock(merc.Type);
                }
            }
        }

        public void RaisePerkUpgraded(Perk perk)
        {
            PerkUpgraded.Invoke(perk);
            Save();
        }

        private void EquipStartWeapon(MercenaryType mercenaryType)
        {
            var mercenary = this[mercenaryType];
            if (mercenary.StartWeapon != WeaponType.None)
            {
                var weapon = mercenary.AddAndEquipWeapon(mercenary.StartWeapon);
                GlobalInventory.Instance.AddAmmo(weapon.AmmoType, mercenary.StartAmmo);
            }
        }

        public void Save()
        {
            VisualLogger.Runtime.VisualLogger.Debug1("[Merc] Save merc data.");

            // Writes every mercenary, not only changed ones; StringEnumConverter stores enums by
            // name, the form LoadData deserializes.
            List<MercenarySaveData> mercData = _mercenaries.Values.Select(m => m.Save()).ToList();
            var json = JsonConvert.SerializeObject(mercData, new[] { new StringEnumConverter() });

            PlayerPrefs.SetString("Mercenaries.data", B64X.Encrypt(json, EncryptionPassword));
        }

        protected override void LoadData()
        {
            // Mercenary objects are rebuilt from settings first so saved data can be layered on
            // top.
            _mercenaries = _mercenariesSettings.ToDictionary(x => x.Type, y => new Mercenary(y));
            var data = PlayerPrefs.GetString("Mercenaries.data", string.Empty);

            if (string.IsNullOrEmpty(data))
            {
                // An empty or missing save means a first run; Unlock itself calls Save, so this
                // branch writes the initial save.
                Unlock(MercenaryType.Trooper);
                
                if (Singleton<PlayerProgressManager>.Instance.TimesReachedSpaceship > 0)
                {
                    foreach (var merc in _mercenaries)
                    {
                        Reveal(merc.Key);
                    }
                }
            }
            else
            {
                data = B64X.Decrypt(data, EncryptionPassword);
                var mercenaries = JsonConvert.DeserializeObject<List<MercenarySaveData>>(data);
                foreach (var mercenarySaveData in mercenaries)
                {
                    // Each entry is applied by type, and a saved type with no settings entry
                    // throws KeyNotFoundException.
                    this[mercenarySaveData.Type].Load(mercenarySaveData);
                }
            }

            // Trooper is selected on every load, whatever was selected before.
            CurrentMercenary = this[MercenaryType.Trooper];
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Replacing the handlers drops the subscribers of these two events; OnUnlocked and
            // OnLevelUp keep theirs.
            CurrentMercenaryChanged = a => { };
            PerkUpgraded = a => { };
        }
    }
}
