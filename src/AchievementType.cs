/// <summary>
/// The number of each member is its Steam name, "Achieve_&lt;n&gt;", so members keep their numbers.
/// </summary>
public enum AchievementType : uint
{
    FirstBlood = 1,
    BaptismByFire = 2,
    FirstQuest = 3,
    SeasonedFighter = 4,
    BuckshotBloodbath = 5,
    Reinforcements = 6,
    ByAllMeans = 7,
    BaneOfCrates = 8,
    Butcher = 9,
    GunnerFromHell = 10,
    VacationFund = 11,
    MasterKiller = 12,
    GhostBuster = 13,
    DemonSlayer = 14,
    GunNut = 15,
    DawnOfTheDead = 16,
    ForcedMarch = 17,
    OnTheBrink = 18,
    Invincible = 19,
    LockedAndLoaded = 20,
    RoadToSuccess = 21,
    FatCat = 22,
    WarGod = 23,
    ChampionOfHumanity = 24
}
