using System;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The player's money, kept under "Credits.data".
    /// </summary>
    public class Credits : Singleton<Credits>
    {
        private const string Key = "Credits.data";

        /// <summary>
        /// The new total and the change.
        /// </summary>
        public event Action<int, int> Changed = (a, b) => { };

        private int _value;

        public int Value
        {
            get => _value;
            set
            {
                var delta = value - _value;
                SetValueSilent(value);
                if (delta > 0)
                {
                    SteamAchievements.Instance.RegisterGatherCredits(delta);
                }

                Changed(_value, delta);
            }
        }

        /// <summary>
        /// Stores a new total without raising Changed.
        /// </summary>
        public void SetValueSilent(int value)
        {
            _value = value;
            PlayerPrefs.SetInt(Key, _value);
        }

        /// <summary>
        /// Raises Changed as if delta were added, leaving the stored total as it is.
        /// </summary>
        public void AddValueFake(int delta) => Changed(_value, delta);

        protected override void LoadData() => _value = PlayerPrefs.GetInt(Key, 0);

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Changed = (a, b) => { };
        }
    }
}
