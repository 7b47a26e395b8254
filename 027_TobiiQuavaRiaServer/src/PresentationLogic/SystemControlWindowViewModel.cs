using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Platform;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.Server.Interaction;

namespace Tobii.QuavaRia.Server.PresentationLogic
{
    /// <summary>
    /// View model of the system control menu, which slides in from the off-screen area at the
    /// screen edge chosen in the current user profile; with no edge chosen the menu is not shown.
    /// </summary>
    public sealed class SystemControlWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// How far beyond the screen edge (a fraction of the screen) the off-screen area reaches.
        /// </summary>
        private const double OffScreenAreaDepth = 0.15;

        private readonly ServerInteractionManager _interactionManager;
        private readonly IManageUserProfileCollection _userProfileManager;
        private readonly PlatformInfo _platform;
        private Dock? _dockSide;

        public SystemControlWindowViewModel(ServerInteractionManager interactionManager, IManageUserProfileCollection userProfileManager, PlatformInfo platform)
        {
            if (interactionManager == null)
            {
                throw new ArgumentNullException("interactionManager");
            }

            if (userProfileManager == null)
            {
                throw new ArgumentNullException("userProfileManager");
            }

            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }

            _interactionManager = interactionManager;
            _userProfileManager = userProfileManager;
            _platform = platform;
            _userProfileManager.UserProfileSwitched += (sender, args) => UpdateDockSide();
            _userProfileManager.UserProfileChanged += (sender, args) => UpdateDockSide();
            UpdateDockSide();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True when the current user profile has an edge for the menu.
        /// </summary>
        public bool AllowShow
        {
            get { return _dockSide.HasValue; }
        }

        /// <summary>
        /// The area beyond the chosen screen edge, in screen pixels, whose activation opens the
        /// menu; empty when the menu is not shown.
        /// </summary>
        public Rect OffScreenArea
        {
            get
            {
                if (!_dockSide.HasValue)
                {
                    return Rect.Empty;
                }

                Size screen = ScreenArea.PrimaryScreenSizePixels;
                double depthX = screen.Width * OffScreenAreaDepth;
                double depthY = screen.Height * OffScreenAreaDepth;
                switch (_dockSide.Value)
                {
                    case Dock.Left:
                        return new Rect(-depthX, 0, depthX, screen.Height);
                    case Dock.Right:
                        return new Rect(screen.Width, 0, depthX, screen.Height);
                    case Dock.Bottom:
                        return new Rect(0, screen.Height, screen.Width, depthY);
                    default:
                        return new Rect(0, -depthY, screen.Width, depthY);
                }
            }
        }

        /// <summary>
        /// The centre of the off-screen area the menu slides in from, on the primary screen's edge.
        /// </summary>
        public Point GetOffScreenAreaCenterPoint()
        {
            double width = SystemParameters.PrimaryScreenWidth;
            double height = SystemParameters.PrimaryScreenHeight;
            switch (_dockSide ?? Dock.Top)
            {
                case Dock.Left:
                    return new Point(0, height / 2);
                case Dock.Right:
                    return new Point(width, height / 2);
                case Dock.Bottom:
                    return new Point(width / 2, height);
                default:
                    return new Point(width / 2, 0);
            }
        }

        private void UpdateDockSide()
        {
            Dock? dockSide = _userProfileManager.GetCurrentUserProfile().GetSettings().SystemMenuSettings.SystemControlWindowDockSide;
            if (dockSide == _dockSide)
            {
                return;
            }

            bool allowShow = AllowShow;
            _dockSide = dockSide;
            if (allowShow != AllowShow)
            {
                OnPropertyChanged("AllowShow");
            }

            OnPropertyChanged("OffScreenArea");
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
