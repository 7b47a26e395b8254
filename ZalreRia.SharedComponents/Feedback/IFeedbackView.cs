using System.Windows;
using ZalreRia.EyeAssist.RegionInteraction.Models.Region;

namespace ZalreRia.SharedComponents.Feedback
{
    /// <summary>
    /// A view that shows activation feedback (dwell progress, focus) to the user.
    /// </summary>
    public interface IFeedbackView
    {
        /// <summary>
        /// Starts the dwell animation over the area, lasting the dwell time of the properties.
        /// </summary>
        void StartAnimation(Rect area, RegionDwellProperties properties);

        void StopAnimation();

        void ShowAnimation();

        void HideAnimation();

        /// <summary>
        /// Moves the animation so it is centred on the point, kept within its canvas.
        /// </summary>
        void CenterAroundWithinCanvas(Point point);
    }
}
