using System;
using Tobii.GazeSelection.Common.Views;

namespace Tobii.GazeSelection.Common.Mouse
{

    public partial class FakeCursorView : TopmostBugFixWindow
    {
        public FakeCursorView()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Needs the native window handle, which exists only from SourceInitialized on.
            WindowExtensions.MakeClickThrough(this);
            base.OnSourceInitialized(e);
        }
    }
}
