/*
 * Describes one dock slot as a horizontal span in whole percent of the display width, plus its
 * index. Width is the span; for example, 33 to 100 gives 67.
 */
namespace Tobii.GazeSelection.Common.Win8
{
    public class DockRegion
    {
        public DockRegion(int dockIndex, int startPercentage, int endPercentage)
        {
            DockIndex = dockIndex;
            StartPercentage = startPercentage;
            EndPercentage = endPercentage;
        }

        public int DockIndex { get; internal set; }

        public int StartPercentage { get; internal set; }

        public int EndPercentage { get; internal set; }

        public int Width
        {
            get { return EndPercentage - StartPercentage; }
        }
    }
}
