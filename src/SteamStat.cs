/// <summary>
/// Each name is the stat's Steam API name; None is 0 and is never sent.
/// </summary>
public enum SteamStat
{
    None = 0,
    KilledEnemies,
    SearchedCorpses,
    BrokenCrates,
    KilledEnemiesMachineGun,
    EarnedCredits,
    KilledGhosts,
    KilledZombies,
    CompletedRaids,
    LevelUps,
    CompletedQuests
}
