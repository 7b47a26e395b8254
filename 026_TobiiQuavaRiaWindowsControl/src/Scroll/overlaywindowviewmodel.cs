/*
 * Holds the overlay's visibility, bounds and scroll direction for OverlayWindow to bind to and
 * react to, and relays cursor coordinates to Scroll listeners. Show sets direction and bounds
 * together and always announces IsVisible, even when the overlay is already visible, so the window
 * repositions. Hide announces only a real change. Disposing raises Closing, which makes the window
 * close itself, and then clears the PropertyChanged and Closing subscribers.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Tobii.QuavaRia.WindowsControl.Scroll
{
    public sealed class OverlayWindowViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The overlay extends this far beyond the area passed to Show on each side. ScrollManager
        /// weighs the pointer against the unextended area, so a pointer inside this margin gives
        /// zero scroll.
        /// </summary>
        public static readonly Thickness ReadRectExtendedMargin = new Thickness(15);

        private bool _isVisible;
        private Rect _bounds;
        private bool _isVertical;

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnClosing();
            }
            
            PropertyChanged = null;
            Closing = null;
        }

        #endregion

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                if (value != _isVisible)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        public Rect Bounds
        {
            get
            {
                return _bounds;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Closing;

        public event EventHandler<ScrollEventArgs> Scroll;

        public void Show(bool isVertical, Rect bounds)
        {
            IsVertical = isVertical;
            _isVisible = true;
            _bounds = bounds;
            // Rect.Inflate grows every side by these amounts. For example, a 400 by 300 area at
            // (100, 50) becomes 430 by 330 at (85, 35).
            _bounds.Inflate(ReadRectExtendedMargin.Left, ReadRectExtendedMargin.Top);
            // Raised even if the overlay was already visible, so a new direction or area still
            // reaches the window.
            OnPropertyChanged("IsVisible");
        }

        public bool IsVertical
        {
            get
            {
                return _isVertical;
            }

            set
            {
                if (_isVertical != value)
                {
                    _isVertical = value;
                    OnPropertyChanged("IsVertical");
                    // Rotation is derived from IsVertical and has no field of its own, so bindings
                    // to it need this extra notification.
                    OnPropertyChanged("Rotation");
                }
            }
        }

        public double Rotation
        {
            get
            {
                // Vertical scrolling uses 0 degrees and horizontal uses 90.
                return _isVertical ? 0.0 : 90.0;
            }
        }

        public void Hide()
        {
            if (_isVisible)
            {
                _isVisible = false;
                OnPropertyChanged("IsVisible");
            }
        }

        internal void NotifyCoordinate(System.Windows.Point coordinate)
        {
            var d = Scroll;

            if (d != null)
            {
                d(this, new ScrollEventArgs(coordinate));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;

            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnClosing()
        {
            EventHandler closing =Closing;

            if (closing != null)
            {
                closing(this, EventArgs.Empty);
            }
        }
    }
}
