/*
 * Spaceship states: normal, exploring, or holding a reward to collect.
 */
namespace AlvoRo
{
    public enum SpaceshipState
    {
        Normal,
        Exploring,
        NeedTakeReward
    }
}
