/*
 * Positions the docked keyboard window. It feeds the screen area and the keyboard-size setting
 * into the shared static KeyboardSizeCalculator, then copies back width, left, height and top,
 * each with a change notification. It recalculates when the screen area changes, when the dock
 * side changes (directly or through the settings-store listener) and when the attached keyboard
 * raises FirstPageOpened. Dispose removes the settings listener and the keyboard handler.
 */
using System;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public class DockedKeyboardViewModel : ViewModelBase, IDisposable
    {
        private readonly ISettingsStore _settingsStore;
    
        private KeyboardDockSide _dockSide;
        private double _top;
        private double _left;
        private double _width;
        private double _height;
        private Thickness _topMargin;
        private IKeyboardNotifier _keyboardViewModel;

        public DockedKeyboardViewModel(Rect screenArea, ISettingsStore settingsStore)
        {
            _settingsStore = settingsStore;
            // The constructor does not read the stored dock side, so _dockSide keeps the enum's
            // default value until DockSide is set or the setting changes.
            _settingsStore.RegisterSettingsChangedListener<KeyboardDockSide>(GazeSelectionSettings.KeyboardDockside, OnKeyboardDocksideChanged);
            UpdateScreenArea(screenArea);
        }

        public double Top
        {
            get { return _top; }
            set
            {
                _top = value;
                NotifyPropertyChanged(() => Top);
            }
        }

        public double Left
        {
            get { return _left; }
            private set
            {
                _left = value;
                NotifyPropertyChanged(() => Left);
            }
        }

        public double Width
        {
            get { return _width; }
            private set
            {
                _width = value;
                NotifyPropertyChanged(() => Width);
            }
        }

        public double Height
        {
            get { return _height; }
            private set
            {
                _height = value;
                NotifyPropertyChanged(() => Height);
            }
        }

        public Thickness TopDockMargin
        {
            get { return _topMargin; }
            private set
            {
                _topMargin = value;
                NotifyPropertyChanged(() => TopDockMargin);
            }
        }

        public IKeyboardNotifier KeyboardViewModel
        {
            get { return _keyboardViewModel; }
            set
            {
                // Detaching from the previous keyboard stops a replaced keyboard from triggering
                // recalculation.
                if (_keyboardViewModel != null)
                    _keyboardViewModel.FirstPageOpened -= KeyboardViewModelOnFirstPageOpened;
                _keyboardViewModel = value;
                // The value must not be null, because the handler is attached to it
                // unconditionally.
                _keyboardViewModel.FirstPageOpened += KeyboardViewModelOnFirstPageOpened;
                NotifyPropertyChanged(() => KeyboardViewModel);
            }
        }

        public KeyboardDockSide DockSide
        {
            get { return _dockSide; }
            set
            {
                _dockSide = value;
                // Stored before UpdateProperties runs because CalculatedTopMargin reads the dock
                // side from the settings store, not from this field.
                _settingsStore.StoreValue(GazeSelectionSettings.KeyboardDockside, _dockSide);
                UpdateProperties();
            }
        }

        public void UpdateScreenArea(Rect screenArea)
        {
            // Setting ScreenArea notifies calculator listeners at once, before RelativeMaxHeight
            // is updated on the next lines.
            KeyboardSizeCalculator.ScreenArea = screenArea;
            var keyboardSizeSetting = (int)_settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardSize);
            // The size setting is a percentage of the screen height, so 25 becomes 0.25.
            KeyboardSizeCalculator.RelativeMaxHeight = keyboardSizeSetting * 0.01;
            UpdateProperties();
        }

        public void UpdateProperties()
        {
            Width = KeyboardSizeCalculator.KeyboardWidth;
            Left = KeyboardSizeCalculator.ScreenArea.Left;
            // Example for a 1920x1080 screen at the origin with a 270-pixel page and no
            // prediction. Docked at the bottom, the margin is 0, Height is 270 and Top is 1080 -
            // 270 = 810. Docked at the top with a 43 margin, Height is 313, Top is 0, and
            // TopDockMargin moves the content down by 43.
            var topMargin = KeyboardSizeCalculator.CalculatedTopMargin;
            TopDockMargin = new Thickness(0, topMargin, 0, 0);
            Height = KeyboardSizeCalculator.KeyboardHeight + topMargin;
            // Must come after Height, because bottom docking subtracts the new Height from the
            // screen bottom.
            Top = DockSide == KeyboardDockSide.Top ? KeyboardSizeCalculator.ScreenArea.Top : KeyboardSizeCalculator.ScreenArea.Bottom - Height;
        }

        private void Dispose(bool disposeManaged)
        {
            // Listeners are removed only on managed disposal, and each removal checks its target
            // for null first.
            if (disposeManaged && _settingsStore != null)
                _settingsStore.UnregisterSettingsChangedListener<KeyboardDockSide>(GazeSelectionSettings.KeyboardDockside, OnKeyboardDocksideChanged);
            if (disposeManaged && _keyboardViewModel != null)
                _keyboardViewModel.FirstPageOpened -= KeyboardViewModelOnFirstPageOpened;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void KeyboardViewModelOnFirstPageOpened(object sender, EventArgs eventArgs)
        {
            UpdateProperties();
        }

        private void OnKeyboardDocksideChanged(object sender, SettingsChangedEventArgs<KeyboardDockSide> settingsChangedEventArgs)
        {
            // The new stored value goes through DockSide, which stores it again and recalculates
            // the layout.
            DockSide = settingsChangedEventArgs.NewValue;
        }
    }
}
