/*
 * Makes a battle ability for a type: Armored and Jinking get their own classes, and every other
 * type gets a passive one.
 */
namespace AlvoRo
{
    public static class AbilityFactory
    {
        public static AbstractAbility Create(AbilityType type)
        {
            switch (type)
            {
                case AbilityType.Armored:
                    return new ArmorAbility();
                case AbilityType.Jinking:
                    return new JinkingAbility();
                default:
                    return new PassiveAbility(type);
            }
        }
    }
}
