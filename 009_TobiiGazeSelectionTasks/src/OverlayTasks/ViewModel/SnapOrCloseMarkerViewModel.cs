/*
 * Holds one snap-or-close marker: its icon name, a 100 by 100 icon placed so its centre lies on
 * the given point, and a command that manually triggers the marker's target area.
 */
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel
{
    public class SnapOrCloseMarkerViewModel : ViewModelBase
    {
        public SnapOrCloseMarkerViewModel(ITargetArea targetArea, string iconName, Point iconPosition)
        {
            TargetArea = targetArea;
            IconName = iconName;
            SetIconPosition(iconPosition);
            ManualTriggerForSnapOrCloseMarker = new DelegateCommand(ManuallyTriggerTargetArea);
        }

        public static double DesiredIconWidth
        {
            get { return 100; }
        }

        public static double DesiredIconHeight
        {
            get { return 100; }
        }

        public string IconName { get; private set; }

        public Point IconPosition { get; private set; }

        public DelegateCommand ManualTriggerForSnapOrCloseMarker { get; private set; }

        private ITargetArea TargetArea { get; set; }

        /// <summary>
        /// Does nothing when the marker has no target area.
        /// </summary>
        internal void ManuallyTriggerTargetArea()
        {
            if (TargetArea != null)
            {
                TargetArea.ManuallyTriggerTargetArea();
            }
        }

        private void SetIconPosition(Point point)
        {
            // Stores the top-left corner: centre (500, 300) gives (450, 250).
            IconPosition = new Point(point.X - (DesiredIconWidth / 2), point.Y - (DesiredIconHeight / 2));
        }
    }
}
