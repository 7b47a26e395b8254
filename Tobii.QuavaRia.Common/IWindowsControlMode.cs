using System;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// A way Windows Control operates the desktop (such as mouse control); the Windows Control
    /// server hands it the gaze events and the settings while it is active.
    /// </summary>
    public interface IWindowsControlMode : IDisposable
    {
        void OnCoordinateChanged(object sender, CoordinateEventArgs e);
        void OnFixationStarted(object sender, CoordinateEventArgs e);
        void OnFixationEnded(object sender, FixationEndEventArgs e);
        void OnClick(object sender, ClickButtonEventArgs args);
        void UpdateInteractionSettings(InteractionSettings settings);
        void UpdateWindowsControlSettings(WindowsControlSettings settings);
    }
}
