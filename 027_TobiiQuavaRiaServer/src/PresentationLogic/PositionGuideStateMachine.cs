using System;
using System.Windows.Threading;
using Tobii.QuavaRia.Server.EyeTracking;

namespace Tobii.QuavaRia.Server.PresentationLogic
{
    /// <summary>
    /// Turns the positioning guide on while an eye tracker is connected and the current user
    /// profile uses the guide, and off otherwise; a profile switch restarts it with the new
    /// profile's settings.
    /// </summary>
    public sealed class PositionGuideStateMachine : IDisposable
    {
        private readonly IEyeTrackerManager _eyeTrackerManager;
        private readonly IManageUserProfileCollection _userProfileManager;
        private readonly PositionGuideManager _positionGuide;
        private readonly Dispatcher _dispatcher;
        private bool _isOn;

        public PositionGuideStateMachine(IEyeTrackerManager eyeTrackerManager, IManageUserProfileCollection userProfileManager)
        {
            if (eyeTrackerManager == null)
            {
                throw new ArgumentNullException("eyeTrackerManager");
            }

            if (userProfileManager == null)
            {
                throw new ArgumentNullException("userProfileManager");
            }

            _eyeTrackerManager = eyeTrackerManager;
            _userProfileManager = userProfileManager;
            _positionGuide = new PositionGuideManager(eyeTrackerManager, userProfileManager);
            _dispatcher = Dispatcher.CurrentDispatcher;

            _eyeTrackerManager.ConnectionStateChanged += OnStateChanged;
            _eyeTrackerManager.EyeTrackerInfoChanged += OnStateChanged;
            _userProfileManager.UserProfileChanged += OnStateChanged;
            _userProfileManager.UserProfileSwitched += OnUserProfileSwitched;
            Update(false);
        }

        public void Dispose()
        {
            _eyeTrackerManager.ConnectionStateChanged -= OnStateChanged;
            _eyeTrackerManager.EyeTrackerInfoChanged -= OnStateChanged;
            _userProfileManager.UserProfileChanged -= OnStateChanged;
            _userProfileManager.UserProfileSwitched -= OnUserProfileSwitched;
            if (_isOn)
            {
                _positionGuide.Off();
                _isOn = false;
            }

            _positionGuide.Dispose();
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            _dispatcher.BeginInvoke(new Action(() => Update(false)));
        }

        private void OnUserProfileSwitched(object sender, EventArgs e)
        {
            _dispatcher.BeginInvoke(new Action(() => Update(true)));
        }

        private void Update(bool restart)
        {
            bool shouldBeOn = _eyeTrackerManager.IsConnected
                && _eyeTrackerManager.EyeTrackerInfo != null
                && _userProfileManager.GetCurrentUserProfile().GetSettings().SystemUserPositionGuideSettings.IsEnabled;

            if (_isOn && (restart || !shouldBeOn))
            {
                _positionGuide.Off();
                _isOn = false;
            }

            if (!_isOn && shouldBeOn)
            {
                _positionGuide.On();
                _isOn = true;
            }
        }
    }
}
