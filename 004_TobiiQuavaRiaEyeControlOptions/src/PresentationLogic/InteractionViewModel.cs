using System;
using System.Windows.Media;
using Tobii.QuavaRia.Client;

namespace Tobii.QuavaRia.EyeControlOptions.PresentationLogic
{
    /// <summary>
    /// The interaction page: activation method, dwell time and feedback, either of the current
    /// user profile (the default settings) or of the selected application within it. Apply hands
    /// the values to the profile or application, whose changes the main view model persists.
    /// </summary>
    public class InteractionViewModel : ViewModelBase
    {
        private readonly MainWindowViewModel _mainViewModel;
        private bool _isEditingDefaultSettings = true;
        private ActivationMethod _activationMethod;
        private int _dwellTimeMs;
        private FeedbackSettings _feedbackSettings = new FeedbackSettings();
        private SolidColorBrush _feedbackBrush;
        private bool _hasUnappliedChanges;

        public InteractionViewModel(MainWindowViewModel mainViewModel)
        {
            if (mainViewModel == null)
            {
                throw new ArgumentNullException("mainViewModel");
            }
            _mainViewModel = mainViewModel;
        }

        /// <summary>
        /// The main view model, whose applications view the page chooses the application from.
        /// </summary>
        public MainWindowViewModel MainViewModel
        {
            get { return _mainViewModel; }
        }

        /// <summary>
        /// True while the profile's own settings are edited, false for the selected
        /// application's. Switching shows the values of the other target; unapplied edits are
        /// applied to the old target first.
        /// </summary>
        public bool IsEditingDefaultSettings
        {
            get { return _isEditingDefaultSettings; }
            set
            {
                if (value == _isEditingDefaultSettings)
                {
                    return;
                }
                if (HasUnappliedChanges)
                {
                    Apply();
                }
                _isEditingDefaultSettings = value;
                OnPropertyChanged("IsEditingDefaultSettings");
                Load();
            }
        }

        public ActivationMethod ActivationMethod
        {
            get { return _activationMethod; }
            set
            {
                _activationMethod = value;
                Changed("ActivationMethod");
            }
        }

        public int DwellTimeMs
        {
            get { return _dwellTimeMs; }
            set
            {
                _dwellTimeMs = value;
                Changed("DwellTimeMs");
            }
        }

        public DwellFeedbackType DwellFeedbackType
        {
            get { return _feedbackSettings.DwellFeedbackType ?? DwellFeedbackType.Shrinking; }
            set
            {
                _feedbackSettings.DwellFeedbackType = value;
                Changed("DwellFeedbackType");
            }
        }

        public StaticFeedbackType StaticFeedbackType
        {
            get { return _feedbackSettings.StaticFeedbackType ?? StaticFeedbackType.Dot; }
            set
            {
                _feedbackSettings.StaticFeedbackType = value;
                Changed("StaticFeedbackType");
            }
        }

        public SolidColorBrush FeedbackBrush
        {
            get { return _feedbackBrush; }
            set
            {
                _feedbackBrush = value;
                _feedbackSettings.FeedbackColor = value == null ? (Color?)null : value.Color;
                Changed("FeedbackBrush");
            }
        }

        /// <summary>
        /// Whether an activation box follows the dwell feedback; unset counts as off, as in the
        /// page's preview.
        /// </summary>
        public bool ShowActivationBox
        {
            get { return _feedbackSettings.ShowActivationBox ?? false; }
            set
            {
                _feedbackSettings.ShowActivationBox = value;
                Changed("ShowActivationBox");
            }
        }

        /// <summary>
        /// The feedback as edited, shown by the page's feedback preview.
        /// </summary>
        public FeedbackSettings FeedbackSettings
        {
            get { return _feedbackSettings; }
        }

        public override bool HasUnappliedChanges
        {
            get { return _hasUnappliedChanges; }
            protected set { _hasUnappliedChanges = value; }
        }

        public override void Load()
        {
            var effective = InteractionSettings.Default;
            var profile = _mainViewModel.CurrentUserProfile;
            if (profile != null)
            {
                effective.OverrideBy(profile.Profile.InteractionSettings);
                var application = _mainViewModel.CurrentApplication;
                if (!IsEditingDefaultSettings && application != null)
                {
                    effective.OverrideBy(application.GetSettingsForUser(profile.Name));
                }
            }

            _activationMethod = effective.ActivationMethod ?? ActivationMethod.Dwell;
            _dwellTimeMs = (int)(effective.DwellTime ?? TimeSpan.Zero).TotalMilliseconds;
            _feedbackSettings = effective.FeedbackSettings ?? new FeedbackSettings();
            _feedbackBrush = _feedbackSettings.FeedbackColor.HasValue ? new SolidColorBrush(_feedbackSettings.FeedbackColor.Value) : null;
            HasUnappliedChanges = false;
            OnPropertyChanged("ActivationMethod");
            OnPropertyChanged("DwellTimeMs");
            OnPropertyChanged("FeedbackSettings");
            OnPropertyChanged("FeedbackBrush");
            OnPropertyChanged("DwellFeedbackType");
            OnPropertyChanged("StaticFeedbackType");
            OnPropertyChanged("ShowActivationBox");
        }

        /// <summary>
        /// Writes the edited values into the profile's or the selected application's settings
        /// and marks them modified.
        /// </summary>
        public override void Apply()
        {
            if (!HasUnappliedChanges)
            {
                return;
            }
            var profile = _mainViewModel.CurrentUserProfile;
            if (profile == null)
            {
                return;
            }
            var application = _mainViewModel.CurrentApplication;
            InteractionSettings target;
            if (IsEditingDefaultSettings || application == null)
            {
                target = profile.Profile.InteractionSettings ?? (profile.Profile.InteractionSettings = new InteractionSettings());
                profile.IsModified = true;
            }
            else
            {
                target = application.GetSettingsForUser(profile.Name);
                application.MarkSettingsDirtyForUser(profile.Name);
            }
            target.ActivationMethod = ActivationMethod;
            target.DwellTime = TimeSpan.FromMilliseconds(DwellTimeMs);
            target.FeedbackSettings = _feedbackSettings;
            HasUnappliedChanges = false;
        }

        public override void Revert()
        {
            Load();
        }

        private void Changed(string propertyName)
        {
            HasUnappliedChanges = true;
            OnPropertyChanged(propertyName);
        }
    }
}
