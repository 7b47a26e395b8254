using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Tobii.EyeTracking.Presentation.Wpf.Controls;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.PlatformServices;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Shows where the user's eyes are in the eye tracker's track box. A window that is not
    /// interactive lets mouse input through; one that uses the persisted size and location saves
    /// them to the current user profile when it closes.
    /// </summary>
    public class TrackStatusWindow : Window
    {
        private readonly ITecServerContext _tecServerContext;
        private readonly IManageUserProfileCollection _userProfileManager;
        private readonly DranemexTrackStatusControl _statusControl = new DranemexTrackStatusControl();

        // Must keep a reference to this or it will be GC'd
        private readonly ExtrapolatedDataProvider _dataProvider;
        private bool _isInteractive = true;

        public TrackStatusWindow(ITecServerContext tecServerContext, IManageUserProfileCollection userProfileManager, IEyeTrackerManager eyeTrackerManager, PlatformInfo platform)
        {
            if (tecServerContext == null)
            {
                throw new ArgumentNullException("tecServerContext");
            }

            if (userProfileManager == null)
            {
                throw new ArgumentNullException("userProfileManager");
            }

            if (eyeTrackerManager == null)
            {
                throw new ArgumentNullException("eyeTrackerManager");
            }

            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }

            _tecServerContext = tecServerContext;
            _userProfileManager = userProfileManager;

            Title = "Track Status";
            WindowStyle = WindowStyle.ToolWindow;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Topmost = true;
            ShowInTaskbar = false;
            Content = _statusControl;

            _dataProvider = new ExtrapolatedDataProvider(eyeTrackerManager.DranemexProxy);
            _statusControl.SetDataProvider(_dataProvider);

            var info = eyeTrackerManager.EyeTrackerInfo;
            if (info != null)
            {
                // Without tracker info, the control keeps its own default distance limits.
                _statusControl.MinDistance = info.DynamicMinDistance;
                _statusControl.MaxDistance = info.DistanceToFarLimitOfBox;
            }

            try
            {
                if (platform.PlatformType == PlatformType.Windows8Tablet)
                {
                    _statusControl.ScreenRotation = ScreenUtilities.ScreenRotation;
                }
            }
            catch (PlatformServicesException)
            {
            }

            SourceInitialized += (sender, args) => ApplyIsInteractive();
            Loaded += (sender, args) => NativeMethods.SetHiddenOwnerTopmost(this);
            Closing += OnClosing;
        }

        /// <summary>
        /// When true, the size and location are saved to the current user profile on closing.
        /// </summary>
        public bool UsePersistedSizeAndLocation { get; set; }

        /// <summary>
        /// When false, mouse input passes through the window.
        /// </summary>
        public bool IsInteractive
        {
            get { return _isInteractive; }
            set
            {
                _isInteractive = value;
                ApplyIsInteractive();
            }
        }

        private void ApplyIsInteractive()
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }

            int style = User32.GetWindowLong(handle, (int)WindowLongFlags.GWL_EXSTYLE);
            style = _isInteractive ? style & ~(int)WindowStyles.WS_EX_TRANSPARENT : style | (int)WindowStyles.WS_EX_TRANSPARENT;
            User32.SetWindowLong(handle, (int)WindowLongFlags.GWL_EXSTYLE, style);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            _statusControl.SetDataProvider(null);
            _dataProvider.Close();

            if (!UsePersistedSizeAndLocation)
            {
                return;
            }

            var area = new Rect(Left, Top, ActualWidth, ActualHeight);
            try
            {
                _userProfileManager.UpdateUserProfileSettings(_userProfileManager.CurrentUserProfileName, profile =>
                    {
                        profile.TrackStatusSettings.TrackStatusArea = area;
                        return profile;
                    });
            }
            catch (Exception ex)
            {
                _tecServerContext.ErrorReportingService.LogWarn("Could not save the track status window's size and location.", ex);
            }
        }
    }
}
