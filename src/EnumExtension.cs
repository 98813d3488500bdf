using System;

namespace AlvoRo
{
    public static class EnumExtension
    {
        /// <summary>
        /// True when value carries every bit of flag.
        /// </summary>
        public static bool HasFlag<T>(T value, T flag) where T : Enum
        {
            var bits = Convert.ToInt64(flag);
            return (Convert.ToInt64(value) & bits) == bits;
        }

        public static bool EqualsAnyOf<T>(this T value, params T[] candidates) => Array.IndexOf(candidates, value) >= 0;
    }
}
