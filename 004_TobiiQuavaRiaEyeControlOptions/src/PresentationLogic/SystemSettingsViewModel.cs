/*
 * Edits the system-menu dock side, the popup delay and the positioning-guide switch of the current
 * user profile. Load copies the values from MainViewModel.CurrentUserProfile.Profile, and each
 * setter marks HasUnappliedChanges. Apply writes values that differ back into that profile and
 * flags it modified, so the profile collection can persist it later. Dock choices pair each Dock
 * value, or null for none, with a localized label that is rebuilt when the culture changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Tobii.QuavaRia.Client;

namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    public class SystemSettingsViewModel : ViewModelBase
    {
        public SystemSettingsViewModel(MainWindowViewModel mainViewModel)
        {
            // Captures the creating thread's dispatcher, so OnCurrentCultureChanged can move
            // itself to that thread when called from elsewhere.
            _dispatcher = Dispatcher.CurrentDispatcher;

            _mainViewModel = mainViewModel;
            BuildDockSides();
        }

        public ObservableCollection<Tuple<Dock?, string>> DockSides
        {
            get { return _dockSides; }
        }

        /// <summary>
        /// Every assignment, even of the same value, marks unapplied changes, so Load and
        /// OnCurrentCultureChanged reset the flag afterwards. The other two setters behave the same
        /// way.
        /// </summary>
        public Dock? SystemControlWindowDockSide
        {
            get
            {
                return _systemControlWindowDockSide;
            }
            set
            {
                _systemControlWindowDockSide = value;
                HasUnappliedChanges = true;
                OnPropertyChanged("SystemControlWindowDockSide");
            }
        }

        public bool UsePositioningGuide
        {
            get
            {
                return _usePositioningGuide;
            }
            set
            {
                _usePositioningGuide = value;
                HasUnappliedChanges = true;
                OnPropertyChanged("UsePositioningGuide");
            }
        }

        /// <summary>
        /// Clears first, so a rebuild after a culture change replaces the labels instead of
        /// appending them. The null entry is the no-dock choice.
        /// </summary>
        private void BuildDockSides()
        {
            _dockSides.Clear();
            _dockSides.Add(new Tuple<Dock?, string>(Dock.Bottom, GetResourceString("Dock_Bottom")));
            _dockSides.Add(new Tuple<Dock?, string>(Dock.Top, GetResourceString("Dock_Top")));
            _dockSides.Add(new Tuple<Dock?, string>(Dock.Left, GetResourceString("Dock_Left")));
            _dockSides.Add(new Tuple<Dock?, string>(Dock.Right, GetResourceString("Dock_Right")));
            _dockSides.Add(new Tuple<Dock?, string>(null, GetResourceString("Dock_None")));
        }

        /// <summary>
        /// FindResource throws when the key is missing, and the cast fails if the resource is not a
        /// string.
        /// </summary>
        private static string GetResourceString(string resourceKey)
        {
            return (string)System.Windows.Application.Current.FindResource(resourceKey);
        }

        public int SystemControlWindowPopupDelayMs
        {
            get
            {
                return _systemControlWindowPopupDelayMs;
            }
            set
            {
                _systemControlWindowPopupDelayMs = value;
                HasUnappliedChanges = true;
                OnPropertyChanged("SystemControlWindowPopupDelayMs");
            }
        }

        /// <summary>
        /// Bounds from 0 to 4000 ms for the delay; the setter does not clamp values to them.
        /// </summary>
        public int MinPopupDelayMs
        {
            get
            {
                return 0;
            }
        }

        public int MaxPopupDelayMs
        {
            get
            {
                return 4000;
            }
        }

        /// <summary>
        /// Runs itself synchronously on the captured dispatcher and returns. The dock side and flag
        /// are saved because rebuilding the list and reassigning the property would otherwise leave
        /// HasUnappliedChanges true. The delay is announced again so bindings re-read it under the
        /// new culture.
        /// </summary>
        public override void OnCurrentCultureChanged()
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(new Action(OnCurrentCultureChanged));
                return;
            }
            var dockside = SystemControlWindowDockSide;
            var hasUnappliedChanges = HasUnappliedChanges;
            BuildDockSides();
            SystemControlWindowDockSide = dockside;
            HasUnappliedChanges = hasUnappliedChanges;
            OnPropertyChanged("SystemControlWindowPopupDelayMs");
            base.OnCurrentCultureChanged();
        }

        public override bool HasUnappliedChanges
        {
            get 
            {
                return _hasUnappliedChanges;
            }
            protected set
            {
                _hasUnappliedChanges = value;
            }
        }

        public MainWindowViewModel MainViewModel
        {
            get
            {
                return _mainViewModel;
            }
        }

        /// <summary>
        /// The setters mark changes, so the flag is cleared last.
        /// </summary>
        public override void Load()
        {
            var systemMenuSettings = MainViewModel.CurrentUserProfile.Profile.SystemMenuSettings;

            SystemControlWindowDockSide = systemMenuSettings.SystemControlWindowDockSide;
            SystemControlWindowPopupDelayMs = systemMenuSettings.SystemControlWindowPopupDelayMs;

            var positionGuideSettings = MainViewModel.CurrentUserProfile.Profile.SystemUserPositionGuideSettings;
            UsePositioningGuide = positionGuideSettings.IsEnabled;

            HasUnappliedChanges = false;
        }

        /// <summary>
        /// Writes only when at least one value differs, so the profile is marked modified only for
        /// a real change. The flag is cleared in either case.
        /// </summary>
        public override void Apply()
        {
            var systemMenuSettings = MainViewModel.CurrentUserProfile.Profile.SystemMenuSettings;

            var positionGuideSettings = MainViewModel.CurrentUserProfile.Profile.SystemUserPositionGuideSettings;

            if (SystemControlWindowDockSide != systemMenuSettings.SystemControlWindowDockSide ||
                SystemControlWindowPopupDelayMs != systemMenuSettings.SystemControlWindowPopupDelayMs ||
                UsePositioningGuide != positionGuideSettings.IsEnabled)
            {
                systemMenuSettings.SystemControlWindowDockSide = SystemControlWindowDockSide;
                systemMenuSettings.SystemControlWindowPopupDelayMs = SystemControlWindowPopupDelayMs;
                positionGuideSettings.IsEnabled = UsePositioningGuide;

                MainViewModel.CurrentUserProfile.IsModified = true;
            }

            HasUnappliedChanges = false;
        }

        public override void Revert()
        {
        }

        private readonly ObservableCollection<Tuple<Dock?, string>> _dockSides = new ObservableCollection<Tuple<Dock?, string>>();

        private readonly MainWindowViewModel _mainViewModel;
        private readonly Dispatcher _dispatcher;

        private Dock? _systemControlWindowDockSide;
        private int _systemControlWindowPopupDelayMs;
        private bool _hasUnappliedChanges;
        private bool _usePositioningGuide;
    }
}
