/*
 * Reward card kinds; Cards finds a card by Id and kind together.
 */
namespace AlvoRo
{
    public enum CardType
    {
        Mercenary,
        RandomMercenary,
        Location,
        Monster,
        Item,
        Weapon,
        Credits
    }
}
