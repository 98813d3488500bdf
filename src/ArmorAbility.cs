namespace AlvoRo
{
    /// <summary>
    /// The armour blocks the first hit that is not critical, then it is broken.
    /// </summary>
    public class ArmorAbility : AbstractAbility, IOnDamageAbility
    {
        public ArmorAbility() : base(AbilityType.Armored)
        {
        }

        public void ProcessDamage(ref IncomingDamage damage, bool isPreview)
        {
            if (State != AbilityState.Active || damage.IsCrit)
            {
                return;
            }

            damage.Value = 0;
            if (!isPreview)
            {
                State = AbilityState.Inactive;
            }
        }
    }
}
