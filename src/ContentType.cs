/*
 * Kinds of content; Empty is the first value and so the default.
 */
namespace AlvoRo
{
    public enum ContentType
    {
        Empty,
        Start,
        Finish,
        Item,
        Box,
        Corpse,
        Ambush,
        HealTerminal,
        AmmoTerminal,
        AntidoteTerminal
    }
}
