namespace AlvoRo
{
    /// <summary>
    /// The monster jinks every other turn: while it does, shots cannot reach it, only the axe.
    /// </summary>
    public class JinkingAbility : AbstractTurnAbility, IOnDamageAbility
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

        public void ProcessDamage(ref IncomingDamage damage, bool isPreview)
        {
            if (State == AbilityState.Active && damage.Type != AmmoType.Melee)
            {
                damage.Value = 0;
            }
        }
    }
}
