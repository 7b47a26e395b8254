/*
 * Feedback overlay window for gaze scrolling. It calls MakeClickThrough once its native window
 * source exists, before the base OnSourceInitialized runs.
 */
using System;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.Tasks.Scroll
{
    /// <summary>
    /// Interaction logic for ScrollOverlayView.xaml
    /// </summary>
    public partial class ScrollOverlayView
    {
        public ScrollOverlayView()
        {
            this.InitializeComponent();
        }
        
        protected override void OnSourceInitialized(EventArgs e)
        {
            this.MakeClickThrough();
            base.OnSourceInitialized(e);
        }       
    }
}
