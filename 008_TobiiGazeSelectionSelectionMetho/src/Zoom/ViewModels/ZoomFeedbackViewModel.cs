/*
 * Holds the position and size of a square feedback marker, 35 by 35 by default, centred on a given
 * point. UpdateFeedbackPosition derives top and left from the point and the current size, and each
 * setter raises a change notification only when the value differs from the stored one.
 */
using System;
using System.Linq.Expressions;
using Tobii.GazeSelection.Common;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.ViewModels
{
    public class ZoomFeedbackViewModel : ViewModelBase
    {
        private double _feedbackTop;
        private double _feedbackLeft;
        private double _feedbackHeight;
        private double _feedbackWidth;

        public ZoomFeedbackViewModel()
        {
            FeedbackHeight = 35;
            FeedbackWidth = 35;
        }

        public double FeedbackTop
        {
            get { return _feedbackTop; }
            // Private: the position changes only through UpdateFeedbackPosition.
            private set
            {
                // double.Equals treats NaN as equal to NaN, so setting NaN again raises no
                // notification.
                if (!_feedbackTop.Equals(value))
                {
                    _feedbackTop = value;
                    NotifyPropertyChanged(() => FeedbackTop);
                }
            }
        }

        public double FeedbackLeft
        {
            get { return _feedbackLeft; }
            private set
            {
                if (!_feedbackLeft.Equals(value))
                {
                    _feedbackLeft = value;
                    NotifyPropertyChanged(() => FeedbackLeft);
                }
            }
        }
               
        public double FeedbackWidth
        {
            get { return _feedbackWidth; }
            set
            {
                if (!_feedbackWidth.Equals(value))
                {
                    _feedbackWidth = value;
                    NotifyPropertyChanged(() => FeedbackWidth);
                }
            }
        }

        public double FeedbackHeight
        {
            get { return _feedbackHeight; }
            set
            {
                if (!_feedbackHeight.Equals(value))
                {
                    _feedbackHeight = value;
                    NotifyPropertyChanged(() => FeedbackHeight);
                }
            }
        }

        public void UpdateFeedbackPosition(DiuPoint feedbackPosition)
        {
            // Centres the marker on the point. Example: point (200,100) with the default 35×35
            // size gives top 82.5 and left 182.5. A later size change does not move the marker
            // until this is called again.
            FeedbackTop = feedbackPosition.Y - (FeedbackHeight / 2);
            FeedbackLeft = feedbackPosition.X - (FeedbackWidth / 2);
        }
    }
}
