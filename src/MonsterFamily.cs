/*
 * Families matched by name prefix in Monster.GetFamily; Ghouls also serves as its fallback.
 */
namespace AlvoRo
{
    public enum MonsterFamily
    {
        Ghouls,
        Ghosts,
        Spiders,
        Scorders,
        Golems,
        Zombies,
        Cyborgs,
        Maggots,
        Slimes
    }
}
