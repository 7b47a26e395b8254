using System;
using System.Windows;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// The window that shows Windows Control's gaze feedback: dwell progress around a point and
    /// the activation.
    /// </summary>
    public interface IFeedbackWindow
    {
        void SetFeedbackSettings(FeedbackSettings settings);

        /// <summary>
        /// Moves the feedback to the point (device-independent units).
        /// </summary>
        void CenterAround(Point diuPoint);

        /// <summary>
        /// Shows dwell progress at the point, running for the dwell time.
        /// </summary>
        void StartDwell(Point diuPoint, TimeSpan dwellTime);

        void AnimateActivate();

        void Hide();

        void BringToTop();
    }
}
