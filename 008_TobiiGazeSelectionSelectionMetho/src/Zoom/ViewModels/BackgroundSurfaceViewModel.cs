/*
 * Exposes the working area's position and size for binding and owns the zoom window view model
 * placed inside it. Width, Height, Top and Left read the zoom bounds live, so a WorkingAreaChanged
 * event only needs to raise change notifications for all four. Disposing detaches that handler and
 * disposes the zoom window view model, which in turn unsubscribes from the zoom context.
 */
using System;
using System.Linq.Expressions;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.SelectionMethods.Zoom.Models;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.ViewModels
{
    public class BackgroundSurfaceViewModel : ViewModelBase, IDisposable
    {
        private readonly IZoomBounds _zoomBounds;
        private readonly ZoomWindowViewModel _zoomWindow;

        public BackgroundSurfaceViewModel(IZoomContext zoomContext, IZoomBounds zoomBounds)
        {
            if (zoomContext == null) throw new ArgumentNullException("zoomContext");
            if (zoomBounds == null) throw new ArgumentNullException("zoomBounds");

            _zoomBounds = zoomBounds;
            _zoomBounds.WorkingAreaChanged += ZoomBoundsOnWorkingAreaChanged;
            // The zoom window shares the same bounds and context and captures through a native
            // screenshot provider.
            _zoomWindow = new ZoomWindowViewModel(zoomBounds, zoomContext, new NativeScreenshotProvider());
        }

        public ZoomWindowViewModel ZoomWindow
        {
            get { return _zoomWindow; }
        }

        public double Width
        {
            get { return _zoomBounds.WorkingBounds.Width; }
        }

        public double Height
        {
            get { return _zoomBounds.WorkingBounds.Height; }
        }

        public double Top
        {
            get { return _zoomBounds.WorkingBounds.Top; }
        }

        public double Left
        {
            get { return _zoomBounds.WorkingBounds.Left; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_zoomBounds != null)
                {
                    _zoomBounds.WorkingAreaChanged -= ZoomBoundsOnWorkingAreaChanged;
                }
                // The zoom window is created by this class, so this class also disposes it.
                _zoomWindow.Dispose();
            }
        }

        private void ZoomBoundsOnWorkingAreaChanged(object sender, EventArgs eventArgs)
        {
            NotifyPropertyChanged(() => Width);
            NotifyPropertyChanged(() => Height);
            NotifyPropertyChanged(() => Top);
            NotifyPropertyChanged(() => Left);
        }
    }
}
