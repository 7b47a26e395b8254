using System;
using System.Windows.Threading;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// What the server offers Windows Control (and the gaze selection server): its state, the
    /// gaze events Windows Control acts on, and the user's Windows Control settings.
    /// </summary>
    public interface IServerFacade
    {
        Dispatcher MainDispatcher { get; }

        IErrorReportingService ErrorReportingService { get; }

        string CurrentUserProfileName { get; }

        bool IsWindowsControlEnabled { get; set; }
        event EventHandler IsWindowsControlEnabledChanged;

        WindowsControlMode CurrentWindowsControlMode { get; set; }
        event EventHandler CurrentWindowsControlModeChanged;

        /// <summary>
        /// A client asked for the on-screen keyboard.
        /// </summary>
        event EventHandler<ShowKeyboardRequestedArgs> ShowKeyboard;

        bool IsWindowsControlInteractionBlocked { get; }
        event EventHandler IsWindowsControlInteractionBlockedChanged;

        bool IsRegionSelectionBlocked { get; set; }

        bool IsCurrentlySelectingRegion { get; }
        event EventHandler IsCurrentlySelectingRegionChanged;

        InteractionMode CurrentInteractionMode { get; set; }
        event EventHandler CurrentInteractionModeChanged;

        InteractionMethod CurrentInteractionMethod { get; set; }
        event EventHandler CurrentInteractionMethodChanged;

        event EventHandler<ClickButtonEventArgs> Click;
        event EventHandler<CoordinateEventArgs> FixationStart;
        event EventHandler<FixationEndEventArgs> FixationEnd;
        event EventHandler<CoordinateEventArgs> WindowsControlCoordinate;
        event EventHandler<GazeOnScreenChangedEventArgs> GazeOnScreenChanged;

        event EventHandler<InteractionSettingsEventArgs> EffectiveInteractionSettingsChanged;
        InteractionSettings GetEffectiveInteractionSettings();

        /// <summary>
        /// The dwell time of the interaction region (an IInteractionRegion).
        /// </summary>
        TimeSpan GetDwellTimeForRegion(object obj);

        event EventHandler<UserProfileSwitchedEventArgs> UserProfileSwitched;
        event EventHandler<UserProfileChangedEventArgs> UserProfileChanged;

        WindowsControlSettings GetEffectiveWindowsControlSettings();
        WindowsControlSettings GetUserWindowsControlSettings(string userName);
        void UpdateUserWindowsControlSettings(string userName, WindowsControlSettings update);
        void UpdateCurrentUserWindowsControlSettings(WindowsControlSettings update);

        IFeedbackWindow FeedbackWindow { get; }
    }
}
