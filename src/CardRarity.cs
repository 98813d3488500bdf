/*
 * Reward card rarities; Cards draws a random card within one.
 */
namespace AlvoRo
{
    public enum CardRarity
    {
        Common,
        Rare
    }
}
