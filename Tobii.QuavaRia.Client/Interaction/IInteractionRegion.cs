using System;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// A region of this client that the server can focus and activate by gaze. A property left
    /// null takes the value of the client's interaction settings.
    /// </summary>
    public interface IInteractionRegion : IFeedbackApplicable
    {
        /// <summary>
        /// Identifies the region in Regions.Remove.
        /// </summary>
        object RegionIdentifier { get; }

        bool? Enabled { get; set; }
        bool? AlwaysInteractive { get; set; }
        bool? HideFeedbackIndicator { get; set; }
        bool? CanActivate { get; set; }
        TimeSpan? DwellTime { get; set; }

        /// <summary>
        /// The region's bounds in screen coordinates, or null when it has none now.
        /// </summary>
        Rect? ScreenBounds { get; }

        void OnFocusEnter(IFeedbackApplicable fromRegion);
        void OnFocusLeave(IFeedbackApplicable toRegion);
        void OnActivate(ActivationSource source);
    }
}
