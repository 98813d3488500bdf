/*
 * Enumerates monster variants, each a base creature optionally combined with traits such as
 * Armored, Frozen or LifeStealer; the order keeps the variants of each base creature together.
 */
namespace AlvoRo
{
    public enum MonsterType
    {
        Ghoul,
        GhoulArmored,
        GhoulFrozen,
        GhoulAmbusher,
        GhoulDamageBuffer,
        GhoulMinionSpawner,
        GhoulLifeStealer,
        Ghost,
        GhostArmored,
        GhostLifeStealer,
        GhostJinkerAmbusher,
        Spider,
        SpiderDShell,
        SpiderPoisonous,
        SpiderPoisonousJinker,
        SpiderPoisonousAmbushJinker,
        SpiderMinionSpawner,
        SpiderFrozen,
        Scorder,
        ScorderHealer,
        ScorderRessurecter,
        ScorderArmoredHealer,
        ScorderArmoredRessurecter,
        Golem,
        GolemDShell,
        GolemArmoredDamageBuffer,
        GolemLifeStealerDShell,
        GolemArmoredJinkedAmbusher,
        Zombie,
        ZombieArmored,
        ZombieJinkedDamager,
        ZombieArmoredJinked,
        ZombieDShellDamager,
        ZombieArmoredDamager,
        Cyborg,
        CyborgArmoredDamageBuffer,
        Maggot,
        SlimeBlue,
        SlimeGreen,
        SlimeRed,
        /// <summary>
        /// None comes last, so its underlying value is the highest rather than zero, and adding a
        /// monster before it changes None's number.
        /// </summary>
        None
    }
}
