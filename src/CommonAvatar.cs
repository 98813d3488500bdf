/*
 * Holds the health, toxic level and previewed incoming damage that monsters and the player share.
 * Each time one of these is set, a change event fires with MaxHealth, so the view can redraw its
 * bars. Toxicity counts against health: an avatar is alive only while ToxicLevel stays below
 * CurrentHealth.
 */
using System;
using UnityEngine;

namespace AlvoRo
{
    public class CommonAvatar
    {
        private int _currentHealth;
        private int _toxicLevel;
        private int _currentWhiteBarDamage;

        public CommonAvatar()
        {
        }

        public event Action<int, int> HealthIncreased = (id, value) => {};
        public event Action<int, int> CurrentHealthChanged = (newValue, maxValue) => {};
        public event Action<int, int> ToxicLevelChanged = (newValue, maxValue) => {};
        public event Action<int, int> WhiteBarDamageChanged = (newValue, maxValue) => {};

        public int Id { get; protected set;}
        public int CurrentHealth
        {
            get { return _currentHealth; }
            protected set
            {
                _currentHealth = value;
                CurrentHealthChanged(value, MaxHealth);
            }
        }
        public int ToxicLevel
        {
            get { return _toxicLevel; }
            private set
            {
                _toxicLevel = value;
                ToxicLevelChanged(value, MaxHealth);
            }
        }
        public int CurrentWhiteBarDamage
        {
            get { return _currentWhiteBarDamage; }
            set
            {
                // Capped at CurrentHealth, so the bar never shows more than remains. For example,
                // 12 incoming against 10 health stores 10.
                value = Mathf.Min(CurrentHealth, value);
                _currentWhiteBarDamage = value;
                WhiteBarDamageChanged(value, MaxHealth);
            }
        }

        /// <summary>
        /// The cast makes this float division, so 25 of 100 gives 0.25 rather than 0.
        /// </summary>
        public float HealthRatio => (float)CurrentHealth/MaxHealth;
        public virtual int MaxHealth { get; private set; }
        public virtual int Damage { get; private set; }
        /// <summary>
        /// For example, health 30 with toxic level 30 counts as dead even though health is
        /// positive.
        /// </summary>
        public virtual bool IsAlive => ToxicLevel < CurrentHealth && CurrentHealth > 0;

        public virtual int GetWhiteBarDamage(int damage, AmmoType ammoType)
        {
            return 0;
        }

        public void IncreaseToxicLevel(int value)
        {
            ToxicLevel += value;
        }

        public void RestoreToxicLevel()
        {
            ToxicLevel = 0;
        }

        public bool IsHealthOnePercent()
        {
            // The threshold is a float: MaxHealth 250 gives 2.5, so health of 2 or less counts.
            return CurrentHealth <= MaxHealth / 100f;
        }

        public void IncreaseHealth(int value)
        {
            // Clamped to MaxHealth, but the event reports the requested value. For example, 95 of
            // 100 healed by 10 ends at 100 and still reports 10.
            CurrentHealth = Mathf.Min(MaxHealth, CurrentHealth + value);
            HealthIncreased(Id, value);
        }

        public void DecreaseHealth(int value)
        {
            // Not clamped, so health may drop below zero.
            CurrentHealth -= value;
        }
    }
}
