/*
 * An ability is Active, Inactive once spent (armour after a block), or Disabled for good.
 */
namespace AlvoRo
{
    public enum AbilityState
    {
        Active,
        Inactive,
        Disabled
    }
}
