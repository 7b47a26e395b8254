/*
 * Code-behind for the topmost marker window: once its native window exists it is made
 * click-through, before the base handler runs, and it hides itself when its animation completes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.SelectionMethods.ClickMarker
{
    public partial class ClickMarkerView : TopmostBugFixWindow
    {
        public ClickMarkerView()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.MakeClickThrough();

            base.OnSourceInitialized(e);
        }


        private void AnimationCompleted(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
