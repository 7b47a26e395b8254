/*
 * Pairs an interaction region with a timestamp; both are set only in the constructor.
 */
namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking
{
    public class RegionSelectionItem
    {
        public RegionSelectionItem(InteractionRegion region, ulong timestamp)
        {
            Region = region;
            Timestamp = timestamp;
        }

        public InteractionRegion Region { get; private set; }

        public ulong Timestamp { get; private set; }
    }
}
