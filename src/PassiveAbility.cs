namespace AlvoRo
{
    /// <summary>
    /// An ability whose rule MonsterAvatar carries out itself, from its monster's flags: poison,
    /// ambush, double shell, damage buff, heal, revive, spawn, freeze and life steal.
    /// </summary>
    public class PassiveAbility : AbstractAbility
    {
        public PassiveAbility(AbilityType type) : base(type)
        {
        }
    }
}
