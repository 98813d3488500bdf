/*
 * Turns a raid level number into percentage modifiers that scale monster damage and health. The
 * JSON settings load the tier list. Each public method finds the tier whose LevelNum range holds
 * the level, then applies that tier's percentage to a base value. The tiers must be sorted by
 * ascending LevelNum, and the list must not be empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlvoRo
{
    public class DifficultyLevel
    {
        [JsonProperty]
        public int LevelNum { get; private set; }
        [JsonProperty]
        public int HealthModifier { get; private set; }
        [JsonProperty]
        public int DamageModifier { get; private set; }
    }
    
    public class DifficultyManager : SingletonSettings<DifficultyManager>
    {
        /// <summary>
        /// Tier list read from the "DifficultyLevels" settings key. It is indexed at 0 without a
        /// check.
        /// </summary>
        [JsonProperty("DifficultyLevels")] private List<DifficultyLevel> _levels;
        
        public int ModifiedDamage(int orig, int levelNum)
        {
            // Tiers with LevelNum 5 and 10 and DamageModifier 100 and 150 give level 7 the 150
            // tier, so ModifiedDamage(20, 7) = 20 * 150 / 100 = 30, with the fraction truncated.
            return (int) (orig * GetDamageModifier(levelNum) / 100f);
        }
        
        private int GetDamageModifier(int levelNum)
        {
            // Levels at or below the first tier's LevelNum, including zero and negative levels,
            // use the first tier.
            if (levelNum <= _levels[0].LevelNum)
            {
                return _levels[0].DamageModifier;
            }
            
            for (int i = 1; i < _levels.Count; i++)
            {
                // Tier i covers the half-open range from the previous tier's LevelNum (exclusive)
                // up to its own (inclusive).
                if (levelNum > _levels[i - 1].LevelNum && levelNum <= _levels[i].LevelNum)
                {
                    return _levels[i].DamageModifier;
                }
            }
            
            // A level past the last tier uses the last tier.
            return _levels[_levels.Count - 1].DamageModifier;
        }
        
        public int ModifiedHealth(int orig, int levelNum)
        {
            // This works like ModifiedDamage. For example, 75 health at a 150% tier gives 112.
            return (int) (orig * GetHealthModifier(levelNum) / 100f);
        }
        
        private int GetHealthModifier(int levelNum)
        {
            if (levelNum <= _levels[0].LevelNum)
            {
                return _levels[0].HealthModifier;
            }
            
            for (int i = 1; i < _levels.Count; i++)
            {
                if (levelNum > _levels[i - 1].LevelNum && levelNum <= _levels[i].LevelNum)
                {
                    return _levels[i].HealthModifier;
                }
            }
            
            // As with damage, a level past the last tier uses the last tier.
            return _levels[_levels.Count - 1].HealthModifier;
        }
    }
}
