/*
 * Code-behind for the topmost zoom feedback window, made click-through once its native window
 * exists.
 */
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Views
{
    public partial class ZoomFeedback : TopmostBugFixWindow
    {
        public ZoomFeedback()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Done here because the native handle exists from this point.
            this.MakeClickThrough();

            base.OnSourceInitialized(e);
        }
    }
}
