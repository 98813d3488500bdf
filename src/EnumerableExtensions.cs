/*
 * Returns a random list element through Unity's Random.Range, whose integer upper bound is
 * exclusive, or the type's default for a null or empty list.
 */
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    public static class EnumerableExtensions
    {
        public static T GetRandomElement<T>(this System.Collections.Generic.IList<T> input)
        {
            if (input == null || input.Count == 0)
            {
                return default(T);
            }

            return input.ElementAt(Random.Range(0, input.Count));
        }
    }
}
