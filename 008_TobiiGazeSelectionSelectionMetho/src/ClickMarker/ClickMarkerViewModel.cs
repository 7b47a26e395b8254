/*
 * Positions the click marker: it exposes a fixed 30-unit square and the top-left corner that
 * centres that square on the selection point.
 */
using Tobii.GazeSelection.Common;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.ClickMarker
{
    public class ClickMarkerViewModel : ViewModelBase
    {
        private const int MarkerSize = 30;
        private bool _toggleAnimation;
        private DiuPoint _selectionPoint;


        public static double Width
        {
            get { return MarkerSize; }
        }


        public static double Height
        {
            get { return MarkerSize; }
        }


        public bool AnimationToggle
        {
            get { return _toggleAnimation; }
            set
            {
                _toggleAnimation = value;
                NotifyPropertyChanged(() => AnimationToggle);
            }
        }


        /// <summary>
        /// Centring example: a point at (100, 200) gives Left 100 - 15 = 85 and Top 200 - 15 = 185.
        /// </summary>
        public double Top { get { return _selectionPoint.Y - (Height / 2); } }
        public double Left { get { return _selectionPoint.X - (Width / 2); } }


        public DiuPoint SelectionPoint
        {
            get
            {
                return _selectionPoint;
            }
            // Changing the point announces only Top and Left; no change notification is raised for
            // SelectionPoint itself.
            set
            {
                _selectionPoint = value;
                NotifyPropertyChanged(() => Top);
                NotifyPropertyChanged(() => Left);
            }
        }
    }
}
