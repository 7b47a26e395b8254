namespace Tobii.GazeSelection.EyeTrackingEngineDouble
{
    using System;
    using System.Windows;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.EyeTracking;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.Common.SecureDesktop;

    /// <summary>The eye tracking engine behind the client, delivering raw gaze samples the test makes.</summary>
    public class EngineDouble : IEyeTrackingEngineClient
    {
        public event EventHandler<RawGazeCoordinateEventArgs> RawGazeData;

        public event EventHandler<ClientShutdownRequestedEventArgs> ClientShutdownRequested;

        public event EventHandler<ClientIsEnabledChangedEventArgs> ClientIsEnabledChanged;

        public event EventHandler<CurrentUserNameChangedEventArgs> CurrentUserNameChanged;

        public EyeControlInteractionMode EyeControlInteractionMode { get; set; } = EyeControlInteractionMode.Enabled;

        public bool IsTrackingLeftEye { get; set; } = true;

        public bool IsTrackingRightEye { get; set; } = true;

        public bool IsTopmostConfigurationActive => false;

        public bool IsInitialized => true;

        public bool IsEnabled { get; set; } = true;

        public bool IsGlobalPauseActive { get; set; }

        public ILowLevelHooksWrapper LowLevelHooksWrapper => null;

        public ISecureDesktopWrapper SecureDesktopWrapper => null;

        public IDisplayPlaneProvider CalibrationPlaneProvider => null;

        public IDisplaySetupStateProvider DisplaySetupStateProvider => null;

        public string CurrentUserName => "Test user";

        public Window RegionInteractionFeedbackWindowParent { get; set; }

        public void Sample(Point gaze, EyeValidity left = EyeValidity.ValidityValid, EyeValidity right = EyeValidity.ValidityValid)
        {
            RawGazeData?.Invoke(this, new RawGazeCoordinateEventArgs
            {
                GazePointData = gaze,
                CameraLeftEye = new Point(0.4, 0.5),
                CameraRightEye = new Point(0.6, 0.5),
                DistanceLeftEye = 600,
                DistanceRightEye = 640,
                ValidityLeftEye = left,
                ValidityRightEye = right
            });
        }

        public bool TryInitialize() => true;

        public void Sleep()
        {
        }

        public void Wake()
        {
        }

        public void Calibrate()
        {
        }

        public void BlockInteraction()
        {
        }

        public void UnblockInteraction()
        {
        }

        public void Dispose()
        {
        }
    }
}
