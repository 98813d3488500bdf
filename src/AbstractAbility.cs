namespace AlvoRo
{
    /// <summary>
    /// A monster's ability as the battle shows it: its icon and description come from the
    /// Abilities settings.
    /// </summary>
    public abstract class AbstractAbility
    {
        protected AbstractAbility(AbilityType type)
        {
            Type = type;
        }

        public AbilityType Type { get; }

        public AbilityState State { get; protected set; } = AbilityState.Active;

        public string Icon => SingletonSettings<Abilities>.Instance[Type].Icon;

        public string DescriptionId => SingletonSettings<Abilities>.Instance[Type].DescriptionId;

        /// <summary>
        /// For good: a monster whose perks are removed keeps none.
        /// </summary>
        public void Disable() => State = AbilityState.Disabled;
    }
}
