/*
 * Holds the on-screen square that GazeScroll shows centred on the scroll start point, and flags
 * whether starting failed.
 */
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.Scroll
{
    public class ScrollOverlayViewModel : ViewModelBase
    {
        public double Top { get; private set; }

        public double Left { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public bool ScrollStartFailure { get; set; }

        // Setting width and height here because ignoring aspect ratio in xaml causes an exception.
        public void SetPosition(DiuPoint scrollCenterPoint, int scrollOverlayWidth)
        {
            // Integer division halves the size. For example, size 40 at centre (500, 300) gives
            // Left 480 and Top 280. An odd size such as 41 still subtracts 20.
            this.Top = scrollCenterPoint.Y - (scrollOverlayWidth / 2);
            this.Left = scrollCenterPoint.X - (scrollOverlayWidth / 2);
            this.Width = scrollOverlayWidth;
            this.Height = scrollOverlayWidth;
        }
    }
}
