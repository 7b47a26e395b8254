// Stands in for the eye tracker's cameras: the user looks where the mouse pointer is.
using System.Windows.Forms;

namespace Tobii.EyeTracker.StandIn
{
    public sealed class MouseGazeSource : IGazeSource
    {
        public GazeSample Next()
        {
            try
            {
                var screen = Screen.PrimaryScreen.Bounds;
                var position = Cursor.Position;
                double x = (position.X - screen.Left) / (double)screen.Width;
                double y = (position.Y - screen.Top) / (double)screen.Height;
                return new GazeSample(x, y, x, y);
            }
            catch (System.Exception)
            {
                // Without a display there is no pointer to follow: the eyes are not found.
                return null;
            }
        }
    }
}
