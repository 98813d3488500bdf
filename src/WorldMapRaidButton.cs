/*
 * Starts the current raid on click, but only when a screen is set and the node is Actual.
 */
namespace AlvoRo
{
    public class WorldMapRaidButton : AbstractWorldMapNodeButton
    {
        protected override void OnClick()
        {
            if (WorldMapScreen == null || State != WorldMapNodeState.Actual)
                return;

            WorldMapScreen.StartCurrentRaid();
        }
    }
}
