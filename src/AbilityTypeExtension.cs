namespace AlvoRo
{
    public static class AbilityTypeExtension
    {
        /// <summary>
        /// A jinking monster dodges shots, so only the axe reaches it while the ability is active.
        /// </summary>
        public static bool IsRangedBlock(this AbilityType type) => type == AbilityType.Jinking;
    }
}
