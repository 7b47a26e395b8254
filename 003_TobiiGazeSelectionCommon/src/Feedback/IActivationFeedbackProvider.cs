/*
 * Exposes the current feedback view, whether region interaction feedback is shown, a settable
 * taskbar restore icon focus flag and user presence change events.
 */
using System;
using ZalreRia.SharedComponents.Feedback;
using Tobii.GazeSelection.Common.EyeTracking;

namespace Tobii.GazeSelection.Common.Feedback
{
    public interface IActivationFeedbackProvider
    {
        event EventHandler<UserPresenceChangedEventArgs> UserPresenceChanged;
        IFeedbackView CurrentFeedback { get; }
        bool IsRegionInteractionFeedbackShown { get; }
        bool IsTaskbarRestoreIconFocused { get; set; }
    }
}
