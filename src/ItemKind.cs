/*
 * Broad item kinds; IngameItem looks one up by ItemType through Items.
 */
namespace AlvoRo
{
    public enum ItemKind
    {
        None,
        Medkit,
        Antidote,
        Credits,
        Ammo,
        Goldbox
    }
}
