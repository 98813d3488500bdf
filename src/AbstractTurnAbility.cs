namespace AlvoRo
{
    /// <summary>
    /// An ability that changes with each turn of its living, unfrozen monster.
    /// </summary>
    public abstract class AbstractTurnAbility : AbstractAbility
    {
        protected AbstractTurnAbility(AbilityType type) : base(type)
        {
        }

        public abstract void Turn(bool removedPerks);
    }
}
