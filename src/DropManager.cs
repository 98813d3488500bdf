/*
 * Returns default on a null or empty list; negative weights count as zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace AlvoRo
{
    /// <summary>
    /// Weighted random picks: each entry's chance is its weight over the sum of all weights.
    /// </summary>
    public static class DropManager<T>
    {
        public static T GenerateDrop(Dictionary<T, int> weights) => GenerateDrop(weights.Keys.ToList(), x => weights[x]);

        public static T GenerateDrop(List<T> items, Func<T, float> weight)
        {
            if (items == null || items.Count == 0)
            {
                return default;
            }

            var total = items.Sum(x => Math.Max(weight(x), 0));
            var roll = Random.Range(0f, total);
            foreach (var item in items)
            {
                // Weights 1 and 3 total 4; a roll of 2.5 leaves 1.5, then -1.5, picking the
                // second.
                roll -= Math.Max(weight(item), 0);
                if (roll < 0)
                {
                    return item;
                }
            }

            // Reached when the roll equals the total: returns the last positive-weight entry, or
            // simply the last entry if none is positive.
            return items.Last(x => weight(x) > 0 || total <= 0);
        }
    }
}
