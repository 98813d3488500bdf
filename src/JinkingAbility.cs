namespace AlvoRo
{
    /// <summary>
    /// The monster jinks every other turn: while it does, shots cannot reach it, only the axe.
    /// </summary>
    public class JinkingAbility : AbstractTurnAbility
    {
        public JinkingAbility() : base(AbilityType.Jinking)
        {
        }

        public override void Turn(bool removedPerks)
        {
            if (removedPerks || State == AbilityState.Disabled)
            {
                return;
            }

            State = State == AbilityState.Active ? AbilityState.Inactive : AbilityState.Active;
        }
    }
}
