/*
 * Quest goals, from killing monsters and passing sectors to upgrading mercenaries and spaceships.
 */
namespace AlvoRo
{
    public enum QuestType
    {
        KillMonster,
        PassSector,
        SearchCorpse,
        DestroyBox,
        UpgradeMercenarie,
        SendSpaceship,
        UseSpecialPerk,
        GatherCredits,
        SellWeapons,
        GatherAmmo,
        UpgradeSpaceship
    }
}
