/*
 * Drives the on-screen gaze keyboard. StartTyping shows a docked keyboard window and hooks
 * keyboard input, and StopTyping reverses this. The window sits behind a Lazy, so the first Show
 * runs InitializeKeyboard, which loads the keyboard and prediction languages and registers
 * settings listeners. CloseWindow removes those listeners and installs a fresh Lazy, so the next
 * show rebuilds everything. Orientation changes close the window, while eye-tracked screen
 * changes, keyboard close requests and application exit stop typing. When prediction is on for a
 * language in the conflict list, the foreground input layout is switched to US English while
 * typing and restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Mouse;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.Keyboard.Model;
using Tobii.GazeSelection.Keyboard.ViewModels;
using Tobii.GazeSelection.Keyboard.Views;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.PInvokes;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Keyboard
{
    [Export(typeof(IGazeType))]
    public class GazeType : DisposableBase, IGazeType
    {
        private const string SoundFolderName = "Sounds";
        private const string ClickSoundFileName = "click.wav";

        private readonly ISettingsStore _settingsStore;
        private readonly KeyboardProvider _keyboardProvider;
        private readonly IKeyboardModel _keyboardModel;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly IDisplayPlaneProvider _displayPlaneProvider;
        private readonly IEyeTrackedScreenProvider _eyeTrackedScreenProvider;
        private readonly DockedKeyboardViewModel _keyboardWindowViewModel;
        private readonly CurrentWordViewModel _currentWordViewModel;
        private readonly ExitEventHandler _applicationExitHandler;

        /// <summary>
        /// Holds the layout code saved before switching to US English. A non-null value tells
        /// StopTyping there is a layout to restore.
        /// </summary>
        private string _lastInputLangaugeCode = null;
        /// <summary>
        /// These codes are compared case-insensitively with _predictionLanguage. A match while
        /// prediction is enabled makes StartTyping force the US English layout.
        /// </summary>
        private readonly List<string> _predictionConflictLangList = new List<string> {"ja_JP", "zh_CN", "zh_TW", "zh_HK" };
        /// <summary>
        /// UpdatePredictionLanguage replaces this value when the window is built or the language
        /// settings change.
        /// </summary>
        private string _predictionLanguage = "en_US";//Default language.

        /// <summary>
        /// Not readonly, because CloseWindow swaps in a new Lazy so the next Value access builds a
        /// new window.
        /// </summary>
        private Lazy<Window> _keyboardWindow;

        /// <summary>
        /// Stays null until InitializeKeyboard runs. On each keyboard language change it is
        /// replaced, and the old instance is unsubscribed and disposed.
        /// </summary>
        private KeyboardViewModel _keyboardViewModel;

        [ImportingConstructor]
        public GazeType(IKeyboardModel keyboardModel, ISettingsStore settingsStore, ITriggerLocator triggerLocator,
            ICoordinateProvider coordinateProvider, IDisplayAreaProvider displayAreaProvider,
            IDisplayPlaneProvider displayPlaneProvider, IEyeTrackedScreenProvider eyeTrackedScreenProvider)
        {
            _settingsStore = settingsStore;
            _keyboardModel = keyboardModel;
            // The switch trigger sets the pace of key sending in the KeyboardProvider.
            var delayTrigger = triggerLocator.Locate(TriggerType.SwitchTrigger);

            _currentWordViewModel = new CurrentWordViewModel();

            // Must run before the next line, because InitializeSoundPlayer assigns the
            // SoundPlayerWrapper that KeyboardProvider receives.
            InitializeSoundPlayer();
            _keyboardProvider = new KeyboardProvider(_settingsStore, delayTrigger, _currentWordViewModel, coordinateProvider, SoundPlayerWrapper, displayAreaProvider);

            FailToStartTrigger = new ManualTrigger<object>();
            _displayAreaProvider = displayAreaProvider;
            _eyeTrackedScreenProvider = eyeTrackedScreenProvider;
            _eyeTrackedScreenProvider.EyeTrackedScreenChanged += OnEyeTrackedScreenChanged;

            _keyboardModel.RegisterCurrentWordViewModel(_currentWordViewModel);
            KeyboardSizeCalculator.UseWordPrediction = _settingsStore.GetValueOrDefault(GazeSelectionSettings.UseWordPrediction);
            _displayPlaneProvider = displayPlaneProvider;
            KeyboardSizeCalculator.DisplayPlaneProvider = _displayPlaneProvider;
            _keyboardWindowViewModel = new DockedKeyboardViewModel(_displayAreaProvider.ToRect(), _settingsStore);
            // The window is not created here; InitializeKeyboard runs on the first Value access.
            _keyboardWindow = new Lazy<Window>(InitializeKeyboard);
            _displayAreaProvider.ScreenOrientationChanged += DisplayAreaProviderOnScreenOrientationChanged;

            // Stored in a field so Dispose can remove the same delegate from Application.Exit.
            _applicationExitHandler = (sender, args) =>
            {
                StopTyping();
            };
            Application.Current.Exit += _applicationExitHandler;
        }

        public ManualTrigger<object> FailToStartTrigger { get; private set; }

        public KeyboardDockSide DockSide
        {
            get { return _keyboardWindowViewModel.DockSide; }
            set
            {
                _keyboardWindowViewModel.DockSide = value;
            }
        }

        protected ISoundPlayerWrapper SoundPlayerWrapper { get; set; }

        /// <summary>
        /// Only InitializeKeyboard sets this, and it is never reset to false, including after
        /// CloseWindow.
        /// </summary>
        private bool IsInitialized { get; set; }

        public void StartTyping(bool autoPositionKeyboard)
        {
            // When called off the dispatcher thread, the method re-queues itself asynchronously
            // and returns at once, so the work happens later on the UI thread.
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action<bool>(StartTyping), autoPositionKeyboard);
                return;
            }

            // Refreshes the prediction flag and screen rect before the auto-position check reads
            // ScreenArea and the window height.
            UpdateScreenArea();
            // This is null before the first show, because the view model is created only when the
            // Lazy window is built below.
            if (_keyboardViewModel != null)
                _keyboardViewModel.IsPredictionVisible = _settingsStore.GetValueOrDefault(GazeSelectionSettings.UseWordPrediction);

            if (autoPositionKeyboard)
            {
                var currentCursorPosition = CursorUtils.CurrentCursorPosition().ToDiuPoint();

                // The cursor is tested against a bottom band as tall as the keyboard. For example,
                // with Bottom 1080 and Height 300, Y of 780 or more docks the keyboard at Top, and
                // Y of 779 docks it at Bottom.
                if (currentCursorPosition.Y >= KeyboardSizeCalculator.ScreenArea.Bottom - _keyboardWindowViewModel.Height)
                {
                    _keyboardWindowViewModel.DockSide = KeyboardDockSide.Top;
                }
                else
                {
                    _keyboardWindowViewModel.DockSide = KeyboardDockSide.Bottom;
                }
            }

            // If no dockside is specified, use bottom
            if (_keyboardWindowViewModel.DockSide == KeyboardDockSide.None) _keyboardWindowViewModel.DockSide = KeyboardDockSide.Bottom;

            // Caps lock state needs to reset when start typing, if the caps lock is on (ref47414)
            if (System.Windows.Forms.Keys.Capital.IsToggled())
            {
                new KeyboardEmulator().Send(LockKey.CapsLock.PressAndRelease());
            }

            // The first Value access runs InitializeKeyboard, which assigns _keyboardViewModel
            // before the lines below use it.
            _keyboardWindow.Value.Show();
            SetTaskbarAsOwner();
            _keyboardViewModel.NotifyKeyboardOpened();
            _keyboardViewModel.FirstPageCommand.Execute(null);

            // The hooks stay subscribed until StopTyping unsubscribes them.
            _keyboardModel.SubscribeToLowLevelHooks();

            //Set Enlish IME if the keyboard requires.
            if(_keyboardModel.UseWordPrediction && _predictionConflictLangList.Any(lang => lang.Equals(_predictionLanguage, StringComparison.OrdinalIgnoreCase)))
            {
                ResolveWindowsKeyboardConflict();
            }
        }

        /// <summary>
        /// The two settings are reset before the initialization check, so they are cleared even if
        /// the keyboard was never shown.
        /// </summary>
        public void StopTyping()
        {
            _settingsStore.StoreValue(GazeSelectionSettings.KeyboardDockside, KeyboardDockSide.None);
            _settingsStore.StoreValue(GazeSelectionSettings.CloseKeyboardOnEnterClick, false);

            if (!IsInitialized) return; //If we are not initialized, there is nothing to do here. 

            _currentWordViewModel.ClearWord();
            _keyboardModel.ClearWordPredictionContext();

            if (Environment.OSVersion.IsWindows7())
            {
                // Since we can't set the window to be the owner of taskbar min/max windows fail, 
                // if we hide the keyboard window and then set the taskbar as its owner.
                SetSelfAsOwner();
                _keyboardWindow.Value.BringToBottom();
            }

            // Restores the layout saved by ResolveWindowsKeyboardConflict, then clears it so the
            // restore happens only once.
            if(_lastInputLangaugeCode != null)
            {
                SetInputMethod(_lastInputLangaugeCode);
                _lastInputLangaugeCode = null;
            }
            
            _keyboardModel.ReleaseAllStickyKeys();
            _keyboardModel.ReleaseAllLockingKeys();// Make sure all locked keys are released (ref47010)
            _keyboardModel.UseLatinAlphabet = false;
            _keyboardModel.UnsubscribeFromLowLevelHooks();
            // After CloseWindow has replaced the Lazy, this Value access runs InitializeKeyboard
            // again before hiding, because IsInitialized is still true.
            _keyboardWindow.Value.Hide();
        }

        /// <summary>
        /// Removes the handlers added in the constructor. CloseWindow drops the settings listeners
        /// and the LocationChanged handler. The keyboard view model's close-request handler is
        /// detached before that view model is disposed.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_displayAreaProvider != null)
                {
                    _displayAreaProvider.ScreenOrientationChanged -= DisplayAreaProviderOnScreenOrientationChanged; //Remove event-handler to avoid memory leak.
                }
                if(_eyeTrackedScreenProvider != null)
                {
                    _eyeTrackedScreenProvider.EyeTrackedScreenChanged -= OnEyeTrackedScreenChanged;
                }
                if (Application.Current != null && _applicationExitHandler != null)
                {
                    Application.Current.Exit -= _applicationExitHandler;
                }
                _keyboardModel.Dispose();
                CloseWindow();

                if (_keyboardViewModel != null)
                {
                    _keyboardViewModel.KeyboardCloseRequested -= KeyboardViewModelOnKeyboardCloseRequested;
                    _keyboardViewModel.Dispose();
                    _keyboardViewModel = null;
                }

                if (_keyboardWindowViewModel != null) _keyboardWindowViewModel.Dispose();
            }
        }

        private static void SetInputMethod(string languageCode)
        {
            // PostMessage only queues the request to the foreground window, so the logged result
            // tells whether the post was queued, not whether the layout changed.
            var success = ZalreRia.SharedComponents.PInvokes.NativeMethods.PostMessage(ZalreRia.SharedComponents.PInvokes.NativeMethods.GetForegroundWindow(), (uint)User32Types.Message.INPUTLANGCHANGEREQUEST, IntPtr.Zero, ZalreRia.SharedComponents.PInvokes.NativeMethods.LoadKeyboardLayout(languageCode, 1));
            Log.Info("Set input method as English US " + success);
        }

        private static string GetCurrentLanguageCode()
        {
            IntPtr pWindowProcessId;
            var foregroundWindowThreadId = ZalreRia.SharedComponents.PInvokes.NativeMethods.GetWindowThreadProcessId(ZalreRia.SharedComponents.PInvokes.NativeMethods.GetForegroundWindow(), out pWindowProcessId);
            var currentKeyboardLayoutHandle = ZalreRia.SharedComponents.PInvokes.NativeMethods.GetKeyboardLayout(foregroundWindowThreadId);
            // Keeps the low 16 bits of the layout handle, which hold the language identifier, and
            // formats them as eight hex digits. For example, a handle of 0x04090409 gives
            // "00000409".
            return ((currentKeyboardLayoutHandle.ToInt32() & 0xFFFF)).ToString("X8", CultureInfo.InvariantCulture);
        }

        private void ResolveWindowsKeyboardConflict()
        {
            var currentInputLanguageCode = GetCurrentLanguageCode();
            var englishInputLanguageCode = User32Types.KeyboardLayoutName.UnitedStates.ToString();
            // The layout is switched only when it differs from the US English name, so a code is
            // saved only when something needs restoring.
            if (currentInputLanguageCode != englishInputLanguageCode)
            {
                _lastInputLangaugeCode = currentInputLanguageCode;
                SetInputMethod(englishInputLanguageCode);
            }
        }
        private void UpdateScreenArea()
        {
            var rect = _displayAreaProvider.ToRect();
            // Copies the prediction setting into the model and into the static
            // KeyboardSizeCalculator, then passes the current display rect to the window view
            // model.
            _keyboardModel.UseWordPrediction = _settingsStore.GetValueOrDefault(GazeSelectionSettings.UseWordPrediction);
            KeyboardSizeCalculator.UseWordPrediction = _keyboardModel.UseWordPrediction;
            KeyboardSizeCalculator.DisplayPlaneProvider = _displayPlaneProvider;
            _keyboardWindowViewModel.UpdateScreenArea(rect);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The lifetime of these objects are controlled by another class")]
        private void InitializeSoundPlayer()
        {
            // Looks for the sound file in a Sounds folder next to the executing assembly. If the
            // file is absent, the player is wrapped with no location set.
            var sourceFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
            sourceFolder = Path.Combine(Path.Combine(sourceFolder, SoundFolderName), ClickSoundFileName);

            var clickSoundPlayer = new SoundPlayer();
            if (File.Exists(sourceFolder))
            {
                clickSoundPlayer.SoundLocation = sourceFolder;
                clickSoundPlayer.LoadAsync();
            }
            SoundPlayerWrapper = new SoundPlayerWrapper(clickSoundPlayer);
        }

        private void SetTaskbarAsOwner()
        {
            // Does nothing until the window has been built, so it never triggers creation.
            if (_keyboardWindow.IsValueCreated)
            {
                _keyboardWindow.Value.SetOwner("TaskbarWindow");
            }
        }

        private void SetSelfAsOwner()
        {
            if (_keyboardWindow.IsValueCreated)
            {
                var keyboardWindowsHandle = new WindowInteropHelper(_keyboardWindow.Value).Handle;
                _keyboardWindow.Value.SetOwner(keyboardWindowsHandle);
            }
        }

        /// <summary>
        /// Undoes InitializeKeyboard's subscriptions, closes the window and installs a fresh Lazy.
        /// Does nothing if the window was never built.
        /// </summary>
        private void CloseWindow()
        {
            if (_keyboardWindow.IsValueCreated)
            {
                _keyboardWindow.Value.LocationChanged -= KeyboardWindowLocationChangedEventHandler;
                _settingsStore.UnregisterSettingsChangedListener<string>(GazeSelectionSettings.KeyboardLanguageFilePath, KeyboardLanguageFilePathChangedHandler);
                _settingsStore.UnregisterSettingsChangedListener<string>(GazeSelectionSettings.KeyboardLanguageToWordPredictionLanguageMapping, PredictionLanguageChangedHandler);
                _settingsStore.UnregisterSettingsChangedListener<bool>(GazeSelectionSettings.UseWordPrediction, UseWordPredictionChangedHandler);
                _keyboardWindow.Value.Close();
                _keyboardWindow = new Lazy<Window>(InitializeKeyboard);
            }
        }

        /// <summary>
        /// Acts as the Lazy factory. The language updates must come first, because
        /// UpdateKeyboardLanguage assigns _keyboardViewModel, which the next call uses.
        /// </summary>
        private Window InitializeKeyboard()
        {
            UpdateKeyboardLanguage();
            UpdatePredictionLanguage();
            _keyboardViewModel.EnsurePagePreviewsAreValid();
            _settingsStore.RegisterSettingsChangedListener<string>(GazeSelectionSettings.KeyboardLanguageFilePath, KeyboardLanguageFilePathChangedHandler);
            _settingsStore.RegisterSettingsChangedListener<string>(GazeSelectionSettings.KeyboardLanguageToWordPredictionLanguageMapping, PredictionLanguageChangedHandler);
            _settingsStore.RegisterSettingsChangedListener<bool>(GazeSelectionSettings.UseWordPrediction, UseWordPredictionChangedHandler);
            var window = new DockedKeyboardWindow { DataContext = _keyboardWindowViewModel };
            window.LocationChanged += KeyboardWindowLocationChangedEventHandler;
            IsInitialized = true;
            return window;
        }

        private void UpdateKeyboardLanguage()
        {
            if (_keyboardViewModel != null)
            {
                _keyboardViewModel.KeyboardCloseRequested -= KeyboardViewModelOnKeyboardCloseRequested;
                _keyboardViewModel.Dispose();
            }

            // The provider's current language supplies the new view model. The window view model
            // is then pointed at it, so an open window shows the new keyboard.
            _keyboardViewModel = _keyboardProvider.CurrentLanguage;
            _keyboardViewModel.KeyboardCloseRequested += KeyboardViewModelOnKeyboardCloseRequested;
            _keyboardViewModel.AttachKeyboardModel(_keyboardModel);
            _keyboardWindowViewModel.KeyboardViewModel = _keyboardViewModel;
        }

        private void UpdatePredictionLanguage()
        {
            if (_keyboardModel != null)
            {
                // The mapping is read fresh each time, so a changed mapping setting takes effect
                // on the next call.
                _predictionLanguage = new KeyboardToPredictionLanguageMapping().GetPredictionLanguage();
                _keyboardModel.LoadWordPredictionLanguage(_predictionLanguage);
            }
        }

        private void DisplayAreaProviderOnScreenOrientationChanged(object sender, ScreenOrientationChangedEventArgs screenResolutionOrOrientationChangedEventArgs)
        {
            // Closes the window instead of hiding it, so the next StartTyping builds a new window
            // against the new screen layout.
            CloseWindow();
        }

        /// <summary>
        /// A keyboard language change rebuilds the keyboard view model and reloads the prediction
        /// language.
        /// </summary>
        private void KeyboardLanguageFilePathChangedHandler(object sender, SettingsChangedEventArgs<string> e)
        {
            UpdateKeyboardLanguage();
            UpdatePredictionLanguage();
        }

        private void PredictionLanguageChangedHandler(object sender, SettingsChangedEventArgs<string> e)
        {
            UpdatePredictionLanguage();
        }

        private void UseWordPredictionChangedHandler(object sender, SettingsChangedEventArgs<bool> e)
        {
            // Only the size calculator is updated here; the model's flag is refreshed by
            // UpdateScreenArea on the next StartTyping.
            KeyboardSizeCalculator.UseWordPrediction = e.NewValue;
        }

        private void KeyboardWindowLocationChangedEventHandler(object sender, EventArgs args)
        {
            // Pins a visible window to the Top that the view model computes, after refreshing the
            // view model's properties.
            if (_keyboardWindowViewModel != null && _keyboardWindow.IsValueCreated && _keyboardWindow.Value.IsVisible)
            {
                _keyboardWindowViewModel.UpdateProperties();
                _keyboardWindow.Value.Top = _keyboardWindowViewModel.Top;
            }
        }

        private void OnEyeTrackedScreenChanged(object sender, ScreenChangedEventArgs e)
        {
            StopTypingOnUIThread();
        }

        private void KeyboardViewModelOnKeyboardCloseRequested(object sender, EventArgs eventArgs)
        {
            StopTypingOnUIThread();
        }

        /// <summary>
        /// Queues StopTyping asynchronously on the application dispatcher. Without a current
        /// application or dispatcher, the request is dropped.
        /// </summary>
        private void StopTypingOnUIThread()
        {
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(StopTyping));
            }
        }
    }
}
