/*
 * Backs the keyboard part of the taskbar settings dialog: keyboard language, word prediction
 * language, key sound, typing speed and keyboard size. LoadSettings copies values from an
 * ITaskbarSettingsModel into bindable properties. Commands and the selection events of each
 * language item then change those properties, and SaveSettings writes them back. Both language
 * lists are shown one page at a time. A PagingSetup method must run with a page size before the
 * matching paged property yields any item, because the items-per-page field starts at zero.
 * Choosing a keyboard language looks up its mapped prediction language, and the mapping command
 * records the current pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Taskbar.Model;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class KeyboardSettingsViewModel : ViewModelBase, ISettingsViewModel
    {
        /// <summary>
        /// The current keyboard language, identified by its file path. LoadSettings and the
        /// keyboard selection handler set it, SaveSettings writes it back, and it is the key used
        /// for prediction-language mapping.
        /// </summary>
        private string _keyboardLanguageFilePath;

        private string _selectedKeyboardLanguage;
        /// <summary>
        /// The name of the current prediction language, set by UpdatePredictionSetting or by the
        /// prediction selection handler. SaveSettings never writes it directly; it reaches the
        /// model only after AddKeyboardToPredictionLanguageMappingCommand stores it in the mapping.
        /// </summary>
        private string _predictionLanguageName;
        private string _selectedPredictionLanguageFriendlyName;
        /// <summary>
        /// Created empty here; its pairs reach the model only as MappingAsString in SaveSettings.
        /// </summary>
        private readonly KeyboardToPredictionLanguageMapping _keyboardToPredictionLanguageMapping;

        private bool _isSoundEnabled;
        private bool _isWordPredictionEnabled;
        private bool _isSelectingLanguage;

        private bool _isSmallEnabled;
        private bool _isLargeEnabled;

        private int _keyboardLanguagePageIndex;
        /// <summary>
        /// Starts at 1 so the modulo in the paged getter cannot divide by zero before
        /// KeyboardLanguagePagingSetup runs.
        /// </summary>
        private int _keyboardLanguageNumberOfPages = 1;
        /// <summary>
        /// Zero until KeyboardLanguagePagingSetup runs, so until then the paged getter takes no
        /// items from a non-empty list.
        /// </summary>
        private int _keyboardLanguageMaxItemsPerPage;
        private int _keyboardLanguageItemWidth;
        private bool _keyboardLanguagePagingAvailable;
        private VerticalAlignment _keyboardLanguageVerticalAlignment;
        private HorizontalAlignment _keyboardLanguageHorizontalAlignment;

        private int _predictionLanguagePageIndex;
        /// <summary>
        /// Starts at 1 for the same reason as the keyboard page count: the paged getter takes a
        /// modulo by it.
        /// </summary>
        private int _predictionLanguageNumberOfPages = 1;
        private int _predictionLanguageMaxItemsPerPage;
        private double _predictionLanguageItemWidth;
        private bool _predictionLanguagePagingAvailable;
        private VerticalAlignment _predictionLanguageVerticalAlignment;
        private HorizontalAlignment _predictionLanguageHorizontalAlignment;

        private readonly IDisplayAreaProvider _displayAreaProvider;

        /// <summary>
        /// Both sequences are copied into observable collections. InitializeCommands then hooks the
        /// selection event of each item present at this point.
        /// </summary>
        public KeyboardSettingsViewModel(IDisplayAreaProvider displayAreaProvider, IEnumerable<KeyboardLanguageSelectionViewModel> keyboardLanguages, IEnumerable<KeyboardLanguageSelectionViewModel> predictionLanguages)
        {
            _displayAreaProvider = displayAreaProvider;
            AvailableKeyboardLanguages = new ObservableCollection<KeyboardLanguageSelectionViewModel>(keyboardLanguages);
            AvailablePredictionLanguages = new ObservableCollection<KeyboardLanguageSelectionViewModel>(predictionLanguages);
            _keyboardToPredictionLanguageMapping = new KeyboardToPredictionLanguageMapping();

            // The typing speed starts at 4 on a 0 to 7 scale until LoadSettings overwrites it.
            TypingSpeed = new CoordinateControlledSliderViewModel { Value = 4, Maximum = 7, Minimum = 0, TickPlacement = TickPlacement.Both };
            IsSoundEnabled = false;

            InitializeCommands();
        }

        public ObservableCollection<KeyboardLanguageSelectionViewModel> AvailableKeyboardLanguages { get; private set; }
        public IEnumerable<KeyboardLanguageSelectionViewModel> AvailableKeyboardLanguagesPaged
        {
            get
            {
                // An empty list is returned before the modulo, which matters because paging setup
                // on an empty list sets the page count to zero.
                if (AvailableKeyboardLanguages.Count == 0) { return AvailableKeyboardLanguages; }

                // The double modulo wraps any index into range, so the page commands cycle without
                // clamping. With 3 pages, index -1 gives (-1 % 3) = -1, then (-1 + 3) % 3 = 2, the
                // last page. Index 4 gives 1.
                int actualPageIndex = ((KeyboardLanguagePageIndex % _keyboardLanguageNumberOfPages) + _keyboardLanguageNumberOfPages) % _keyboardLanguageNumberOfPages;

                // For example, page 2 with 5 items per page skips 10 items and takes items 11 to
                // 15. The last page may be shorter.
                int skipCount = actualPageIndex * _keyboardLanguageMaxItemsPerPage;
                return AvailableKeyboardLanguages.Skip(skipCount).Take(_keyboardLanguageMaxItemsPerPage);
            }
        }
        public ObservableCollection<KeyboardLanguageSelectionViewModel> AvailablePredictionLanguages { get; private set; }
        public IEnumerable<KeyboardLanguageSelectionViewModel> AvailablePredictionLanguagesPaged
        {
            get
            {
                if (AvailablePredictionLanguages.Count == 0) { return AvailablePredictionLanguages; }

                // Wraps the prediction page index the same way as the keyboard page index above.
                int actualPageIndex = ((PredictionLanguagePageIndex % _predictionLanguageNumberOfPages) + _predictionLanguageNumberOfPages) % _predictionLanguageNumberOfPages;

                int skipCount = actualPageIndex * _predictionLanguageMaxItemsPerPage;
                return AvailablePredictionLanguages.Skip(skipCount).Take(_predictionLanguageMaxItemsPerPage);
            }
        }

        public string SelectedKeyboardLanguageFriendlyName
        {
            get { return _selectedKeyboardLanguage; }
            private set
            {
                // Raises a change only when the name actually differs.
                if (_selectedKeyboardLanguage != value)
                {
                    _selectedKeyboardLanguage = value;
                    NotifyPropertyChanged(() => SelectedKeyboardLanguageFriendlyName);
                }
            }
        }

        public string SelectedPredictionLanguageFriendlyName
        {
            get { return _selectedPredictionLanguageFriendlyName; }
            private set
            {
                if (_selectedPredictionLanguageFriendlyName != value)
                {
                    _selectedPredictionLanguageFriendlyName = value;
                    NotifyPropertyChanged(() => SelectedPredictionLanguageFriendlyName);
                }
            }
        }

        public CoordinateControlledSliderViewModel TypingSpeed { get; private set; }

        public bool IsSoundEnabled
        {
            get { return _isSoundEnabled; }
            set
            {
                if (_isSoundEnabled != value)
                {
                    _isSoundEnabled = value;
                    NotifyPropertyChanged(() => IsSoundEnabled);
                }
            }
        }

        public bool IsWordPredictionEnabled
        {
            get { return _isWordPredictionEnabled; }
            set
            {
                if (_isWordPredictionEnabled != value)
                {
                    _isWordPredictionEnabled = value;
                    NotifyPropertyChanged(() => IsWordPredictionEnabled);
                }
            }
        }

        /// <summary>
        /// This setter has no equality check and always notifies. Setting it true switches
        /// KeyboardSize to Large, but setting it false leaves KeyboardSize unchanged. Callers
        /// therefore set the opposite flag as well to keep the two exclusive, as LoadSettings and
        /// the size commands do.
        /// </summary>
        public bool IsLargeEnabled
        {
            get { return _isLargeEnabled; }
            set
            {
                _isLargeEnabled = value;
                if (value)
                {
                    KeyboardSize = KeyboardSize.Large;
                }
                NotifyPropertyChanged(() => IsLargeEnabled);
            }
        }

        public bool IsSmallEnabled
        {
            get { return _isSmallEnabled; }
            set
            {
                _isSmallEnabled = value;
                if (value)
                {
                    KeyboardSize = KeyboardSize.Small;
                }
                NotifyPropertyChanged(() => IsSmallEnabled);
            }
        }

        /// <summary>
        /// Raises no change notification; the view learns of size changes only through
        /// IsSmallEnabled and IsLargeEnabled.
        /// </summary>
        public KeyboardSize KeyboardSize { get; set; }

        /// <summary>
        /// The state is stored on the slider itself. The setter raises both this property and
        /// IsTypingSpeedDisabled so that bindings to the inverse update as well.
        /// </summary>
        public bool IsTypingSpeedEnabled
        {
            get { return TypingSpeed.Enabled; }

            set
            {
                TypingSpeed.Enabled = value;
                NotifyPropertyChanged(() => IsTypingSpeedEnabled);
                NotifyPropertyChanged(()=> IsTypingSpeedDisabled);
            }
        }

        public bool IsTypingSpeedDisabled
        {
            get
            {
                return !TypingSpeed.Enabled;
            }
        }

        public bool IsSelectingLanguage
        {
            get { return _isSelectingLanguage; }
            set
            {
                _isSelectingLanguage = value;
                NotifyPropertyChanged(() => IsSelectingLanguage);
            }
        }

        /// <summary>
        /// The stored index has no bounds and may go negative or past the page count;
        /// AvailableKeyboardLanguagesPaged wraps it. Notifying the paged list makes the view fetch
        /// the new page.
        /// </summary>
        public int KeyboardLanguagePageIndex
        {
            get { return _keyboardLanguagePageIndex; }
            set
            {
                _keyboardLanguagePageIndex = value;
                NotifyPropertyChanged(() => KeyboardLanguagePageIndex);
                NotifyPropertyChanged(() => AvailableKeyboardLanguagesPaged);
            }
        }

        public bool KeyboardLanguagePagingAvailable
        {
            get { return _keyboardLanguagePagingAvailable; }
            private set
            {
                _keyboardLanguagePagingAvailable = value;
                NotifyPropertyChanged(() => KeyboardLanguagePagingAvailable);
            }
        }

        public VerticalAlignment KeyboardLanguageVerticalAlignment
        {
            get { return _keyboardLanguageVerticalAlignment; }
            private set
            {
                _keyboardLanguageVerticalAlignment = value;
                NotifyPropertyChanged(() => KeyboardLanguageVerticalAlignment);
            }
        }

        public HorizontalAlignment KeyboardLanguageHorizontalAlignment
        {
            get { return _keyboardLanguageHorizontalAlignment; }
            private set
            {
                _keyboardLanguageHorizontalAlignment = value;
                NotifyPropertyChanged(() => KeyboardLanguageHorizontalAlignment);
            }
        }

        public int KeyboardLanguageItemWidth
        {
            get { return _keyboardLanguageItemWidth; }
            set
            {
                _keyboardLanguageItemWidth = value;
                NotifyPropertyChanged(() => KeyboardLanguageItemWidth);
            }
        }

        /// <summary>
        /// Unbounded like KeyboardLanguagePageIndex; AvailablePredictionLanguagesPaged wraps it.
        /// </summary>
        public int PredictionLanguagePageIndex
        {
            get { return _predictionLanguagePageIndex; }
            set
            {
                _predictionLanguagePageIndex = value;
                NotifyPropertyChanged(() => PredictionLanguagePageIndex);
                NotifyPropertyChanged(() => AvailablePredictionLanguagesPaged);
            }
        }

        public bool PredictionLanguagePagingAvailable
        {
            get { return _predictionLanguagePagingAvailable; }
            private set
            {
                _predictionLanguagePagingAvailable = value;
                NotifyPropertyChanged(() => PredictionLanguagePagingAvailable);
            }
        }

        public VerticalAlignment PredictionLanguageVerticalAlignment
        {
            get { return _predictionLanguageVerticalAlignment; }
            private set
            {
                _predictionLanguageVerticalAlignment = value;
                NotifyPropertyChanged(() => PredictionLanguageVerticalAlignment);
            }
        }

        public HorizontalAlignment PredictionLanguageHorizontalAlignment
        {
            get { return _predictionLanguageHorizontalAlignment; }
            private set
            {
                _predictionLanguageHorizontalAlignment = value;
                NotifyPropertyChanged(() => PredictionLanguageHorizontalAlignment);
            }
        }

        public double PredictionLanguageItemWidth
        {
            get { return _predictionLanguageItemWidth; }
            set
            {
                _predictionLanguageItemWidth = value;
                NotifyPropertyChanged(() => PredictionLanguageItemWidth);
            }
        }

        public ICommand IncreaseTypingSpeedCommand { get; private set; }
        public ICommand DecreaseTypingSpeedCommand { get; private set; }
        public DelegateCommand ToggleSoundCommand { get; private set; }
        public DelegateCommand ToggleWordPredictionCommand { get; private set; }

        public DelegateCommand ToggleSizeSmallCommand { get; private set; }
        public DelegateCommand ToggleSizeMediumCommand { get; private set; }
        public DelegateCommand ToggleSizeLargeCommand { get; private set; }

        public ICommand PredictionLanguagePreviousPageCommand { get; private set; }
        public ICommand PredictionLanguageNextPageCommand { get; private set; }
        public ICommand KeyboardLanguagePreviousPageCommand { get; private set; }
        public ICommand KeyboardLanguageNextPageCommand { get; private set; }
        public ICommand AddKeyboardToPredictionLanguageMappingCommand { get; private set; }

        /// <summary>
        /// Adding or removing a handler goes straight to the display area provider's event, so this
        /// view model keeps no handler list of its own.
        /// </summary>
        public event EventHandler<DisplayAreaChangedEventArgs> DisplayAreaChanged
        {
            add
            {
                _displayAreaProvider.DisplayAreaChanged += value;
            }

            remove
            {
                _displayAreaProvider.DisplayAreaChanged -= value;
            }
        }

        public virtual void LoadSettings(ITaskbarSettingsModel model)
        {
            _keyboardLanguageFilePath = model.KeyboardLanguageFilePath;
            // Marks every keyboard language whose file path equals the saved one as selected. If
            // several match, the friendly name of the last one remains. If none match, the
            // friendly name keeps its previous value.
            AvailableKeyboardLanguages.Where(kls => kls.FilePath.Equals(_keyboardLanguageFilePath)).EachDo(kls =>
                {
                    SelectedKeyboardLanguageFriendlyName = kls.FriendlyName;
                    kls.IsSelected = true;
                });

            IsWordPredictionEnabled = model.UseWordPredictionWhenTyping;
            // The prediction language is not read from the model directly; it is looked up in the
            // mapping using the keyboard file path.
            UpdatePredictionSetting(_keyboardToPredictionLanguageMapping.GetPredictionLanguage(_keyboardLanguageFilePath));

            IsSoundEnabled = model.PlaySoundOnKeyPress;
            // The typing-speed slider is disabled when the model says a switch is used.
            IsTypingSpeedEnabled = !model.UseSwitch;
            TypingSpeed.Value = model.TypingSpeed;

            KeyboardSize = model.KeyboardSize;

            // Any size other than Small, including an unexpected value, falls through to Large.
            // Setting IsLargeEnabled to true also overwrites KeyboardSize, so a later SaveSettings
            // stores Large instead of the loaded value.
            switch (KeyboardSize)
            {
                case KeyboardSize.Small:
                    IsSmallEnabled = true;
                    IsLargeEnabled = false;
                    break;
                case KeyboardSize.Large:
                    IsLargeEnabled = true;
                    IsSmallEnabled = false;
                    break;
                default:
                    IsLargeEnabled = true;
                    IsSmallEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Writes the current state as it stands. The prediction language is saved only as part of
        /// the mapping string.
        /// </summary>
        public virtual void SaveSettings(ITaskbarSettingsModel model)
        {
            model.KeyboardLanguageFilePath = _keyboardLanguageFilePath;
            model.PlaySoundOnKeyPress = IsSoundEnabled;
            model.UseWordPredictionWhenTyping = IsWordPredictionEnabled;
            model.TypingSpeed = TypingSpeed.Value;
            model.KeyboardSize = KeyboardSize;
            model.KeyboardToPredictionLanguageMapping = _keyboardToPredictionLanguageMapping.MappingAsString;
        }

        /// <summary>
        /// The name is stored even when no available prediction language matches it. In that case
        /// the friendly name keeps its old value. This method does not itself clear the other
        /// languages' IsSelected.
        /// </summary>
        public void UpdatePredictionSetting(string newPredictionLanguageName)
        {
            _predictionLanguageName = newPredictionLanguageName;
            AvailablePredictionLanguages.Where(pls => pls.Name.Equals(_predictionLanguageName)).EachDo(pls =>
                {
                    SelectedPredictionLanguageFriendlyName = pls.FriendlyName;
                    pls.IsSelected = true;
                });
        }

        public void KeyboardLanguagePagingSetup(int maxNumberItemsPerPage)
        {
            _keyboardLanguageMaxItemsPerPage = maxNumberItemsPerPage;
            // For example, 11 languages at 4 per page give ceil(2.75) = 3 pages. An empty list
            // gives 0 pages, which the paged getter never divides by because it returns early.
            _keyboardLanguageNumberOfPages = (int)Math.Ceiling(AvailableKeyboardLanguages.Count / (double)maxNumberItemsPerPage);
            KeyboardLanguagePagingAvailable = _keyboardLanguageNumberOfPages > 1;
            // With a single page the list is centred; with several pages it is aligned to the top
            // left.
            KeyboardLanguageVerticalAlignment = _keyboardLanguagePagingAvailable ? VerticalAlignment.Top : VerticalAlignment.Center;
            KeyboardLanguageHorizontalAlignment = _keyboardLanguagePagingAvailable ? HorizontalAlignment.Left : HorizontalAlignment.Center;
            // The page index is not reset. An index outside the new page count is wrapped by the
            // paged getter.
            NotifyPropertyChanged(() => AvailableKeyboardLanguagesPaged);
        }

        /// <summary>
        /// Mirrors KeyboardLanguagePagingSetup for the prediction language list.
        /// </summary>
        public void PredictionLanguagePagingSetup(int maxNumberItemsPerPage)
        {
            _predictionLanguageMaxItemsPerPage = maxNumberItemsPerPage;
            _predictionLanguageNumberOfPages = (int)Math.Ceiling(AvailablePredictionLanguages.Count / (double)maxNumberItemsPerPage);
            PredictionLanguagePagingAvailable = _predictionLanguageNumberOfPages > 1;
            PredictionLanguageVerticalAlignment = _predictionLanguagePagingAvailable ? VerticalAlignment.Top : VerticalAlignment.Center;
            PredictionLanguageHorizontalAlignment = _predictionLanguagePagingAvailable ? HorizontalAlignment.Left : HorizontalAlignment.Center;
            NotifyPropertyChanged(() => AvailablePredictionLanguagesPaged);
        }

        private static void ClearSelections(IEnumerable<KeyboardLanguageSelectionViewModel> languagesToClear)
        {
            foreach (var language in languagesToClear)
            {
                language.IsSelected = false;
            }
        }

        private void InitializeCommands()
        {
            // Each language item reports its own selection changes. The handlers set the current
            // language and deselect the rest of the list.
            AvailableKeyboardLanguages.EachDo(foo => foo.LanguageIsSelectedChanged += KeyboardLanguageIsSelectedChangedHandler);
            AvailablePredictionLanguages.EachDo(foo => foo.LanguageIsSelectedChanged += PredictionLanguageIsSelectedChangedHandler);

            ToggleSoundCommand = new DelegateCommand(() => IsSoundEnabled = !IsSoundEnabled);
            ToggleWordPredictionCommand = new DelegateCommand(() => IsWordPredictionEnabled = !IsWordPredictionEnabled);
            // IsSmallEnabled already sets KeyboardSize to Small when true. Clearing IsLargeEnabled
            // keeps the two flags exclusive.
            ToggleSizeSmallCommand = new DelegateCommand(() =>
            {
                IsSmallEnabled = true;
                IsLargeEnabled = false;
                KeyboardSize = KeyboardSize.Small;
            });
            ToggleSizeLargeCommand = new DelegateCommand(() =>
            {
                IsLargeEnabled = true;
                IsSmallEnabled = false;
                KeyboardSize = KeyboardSize.Large;
            });
            // The slider is stepped by one and clamped to its range; at the maximum of 7, Min(8,
            // 7) leaves it at 7.
            IncreaseTypingSpeedCommand = new DelegateCommand(() => TypingSpeed.Value = Math.Min(TypingSpeed.Value + 1, TypingSpeed.Maximum));
            DecreaseTypingSpeedCommand = new DelegateCommand(() => TypingSpeed.Value = Math.Max(TypingSpeed.Value - 1, TypingSpeed.Minimum));

            // These commands only move the index; wrapping happens when the paged list is read.
            KeyboardLanguagePreviousPageCommand = new DelegateCommand(() => { KeyboardLanguagePageIndex--; });
            KeyboardLanguageNextPageCommand = new DelegateCommand(() => { KeyboardLanguagePageIndex++; });
            PredictionLanguagePreviousPageCommand = new DelegateCommand(() => { PredictionLanguagePageIndex--; });
            PredictionLanguageNextPageCommand = new DelegateCommand(() => { PredictionLanguagePageIndex++; });

            // Records the current keyboard path and prediction name as a pair. A prediction choice
            // is remembered for a keyboard only after this runs, and is then returned by
            // GetPredictionLanguage the next time that keyboard is selected.
            AddKeyboardToPredictionLanguageMappingCommand = new DelegateCommand(() => _keyboardToPredictionLanguageMapping.AddLanguageMapping(_keyboardLanguageFilePath, _predictionLanguageName));
        }

        private void KeyboardLanguageIsSelectedChangedHandler(object sender, LanguageIsSelectedChangedEventArgs e)
        {
            var kls = sender as KeyboardLanguageSelectionViewModel;
            // Deselection events and senders of another type are ignored.
            if (kls != null && e.IsSelected)
            {
                _keyboardLanguageFilePath = kls.FilePath;

                SelectedKeyboardLanguageFriendlyName = kls.FriendlyName;

                // Selecting a keyboard replaces the prediction language with the mapped one for
                // that keyboard's file path.
                var mappedPredictionLanguageName = _keyboardToPredictionLanguageMapping.GetPredictionLanguage(_keyboardLanguageFilePath);
                UpdatePredictionSetting(mappedPredictionLanguageName);


                // Other keyboard languages are cleared by comparing Name rather than FilePath, so
                // any item sharing the selected item's Name keeps its selection.
                ClearSelections(AvailableKeyboardLanguages.Where(language => language.Name != kls.Name));
            }
        }

        /// <summary>
        /// Changes only the current prediction language. The keyboard-to-prediction mapping is
        /// updated separately, by AddKeyboardToPredictionLanguageMappingCommand.
        /// </summary>
        private void PredictionLanguageIsSelectedChangedHandler(object sender, LanguageIsSelectedChangedEventArgs e)
        {
            var pls = sender as KeyboardLanguageSelectionViewModel;
            if (pls != null && e.IsSelected)
            {
                _predictionLanguageName = pls.Name;

                SelectedPredictionLanguageFriendlyName = pls.FriendlyName;

                ClearSelections(AvailablePredictionLanguages.Where(language => language.Name != pls.Name));
            }
        }
    }

    /// <summary>
    /// Carries the new selection state of a language item to the handlers above.
    /// </summary>
    public class LanguageIsSelectedChangedEventArgs : EventArgs
    {
        public LanguageIsSelectedChangedEventArgs(bool isSelected)
        {
            IsSelected = isSelected;
        }

        public bool IsSelected { get; private set; }
    }
}
