/*
 * Work modes: starting a raid, completing a raid, or completing a farm raid.
 */
namespace AlvoRo
{
    public enum WorkMode
    {
        StartRaid,
        CompleteRaid,
        CompleteFarmRaid
    }
}
