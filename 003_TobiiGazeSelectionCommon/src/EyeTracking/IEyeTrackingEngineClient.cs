/*
 * Client contract for the eye-tracking engine. It raises events for raw gaze samples, shutdown
 * requests, enabled-state changes and user-name changes, and exposes tracking state, pause and
 * interaction mode. It also hands out the hook wrapper, the secure-desktop wrapper and the
 * calibration-plane and display-setup providers. From its base interfaces it gains blocking
 * control and a parent window for feedback, and it is disposable.
 */
using System;
using System.Windows;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.SecureDesktop;

namespace Tobii.GazeSelection.Common.EyeTracking
{
    public interface IEyeTrackingEngineClient : IInteractionController, IRegionInteractionUiAccessPoint, IDisposable
    {
        event EventHandler<RawGazeCoordinateEventArgs> RawGazeData;
        event EventHandler<ClientShutdownRequestedEventArgs> ClientShutdownRequested;
        event EventHandler<ClientIsEnabledChangedEventArgs> ClientIsEnabledChanged;
        event EventHandler<CurrentUserNameChangedEventArgs> CurrentUserNameChanged;
        bool IsTopmostConfigurationActive { get; }
        bool IsInitialized { get; }
        bool IsEnabled { get; set; }
        /// <summary>
        /// IsEnabled and IsGlobalPauseActive can be set by callers, while EyeControlInteractionMode
        /// is read-only.
        /// </summary>
        bool IsGlobalPauseActive { get; set; }
        EyeControlInteractionMode EyeControlInteractionMode { get; }
        ILowLevelHooksWrapper LowLevelHooksWrapper { get; }
        ISecureDesktopWrapper SecureDesktopWrapper { get; }
        bool IsTrackingLeftEye { get; }
        bool IsTrackingRightEye { get; }
        IDisplayPlaneProvider CalibrationPlaneProvider { get; }
        IDisplaySetupStateProvider DisplaySetupStateProvider { get; }
        string CurrentUserName { get; }

        bool TryInitialize();
        void Sleep();
        void Wake();
        void Calibrate();
    }
}
