using System.Windows.Media;

namespace Tobii.GazeSelection.Common.Mouse
{
    public class FakeCursorViewModel : ViewModelBase
    {
        private double _cursorWidth;
        private double _cursorHeight;
        private double _cursorTop;
        private double _cursorLeft;
        private ImageSource _cursorImage;

        public double CursorHeight
        {
            get { return _cursorHeight; }
            set
            {
                // An exact double comparison, so assigning the same value raises no notification.
                // FakeCursor's second assignment of the size after Show therefore notifies only if
                // the stored value has changed.
                if (_cursorHeight != value)
                {
                    _cursorHeight = value;
                    NotifyPropertyChanged("CursorHeight");
                }
            }
        }

        public double CursorWidth
        {
            get { return _cursorWidth; }
            set
            {
                if (_cursorWidth != value)
                {
                    _cursorWidth = value;
                    NotifyPropertyChanged("CursorWidth");
                }
            }
        }

        public double CursorTop
        {
            get { return _cursorTop; }
            set
            {
                if (_cursorTop != value)
                {
                    _cursorTop = value;
                    NotifyPropertyChanged("CursorTop");
                }
            }
        }

        public double CursorLeft
        {
            get { return _cursorLeft; }
            set
            {
                if (_cursorLeft != value)
                {
                    _cursorLeft = value;
                    NotifyPropertyChanged("CursorLeft");
                }
            } 
        }

        public ImageSource CursorImage
        {
            get { return _cursorImage; }

            // No equality check here, so assigning the same image again still notifies the view.
            set
            {
                _cursorImage = value;
                NotifyPropertyChanged("CursorImage");
            }
        }
    }
}
