/*
 * Starts a farm raid on click, without checking the node state.
 */
namespace AlvoRo
{
    public class WorldMapFarmRaidButton : AbstractWorldMapNodeButton
    {
        protected override void OnClick()
        {
            if (WorldMapScreen == null)
                return;

            WorldMapScreen.StartFarmRaid();
        }
    }
}
