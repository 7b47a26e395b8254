/*
 * The main options window, plus a DataContract UiSettings record stored as XML in the user's
 * client property store. The constructor builds a MainWindowViewModel as DataContext. On Loaded
 * the window hooks WndProc, restores its bounds (stored as fractions of the primary screen) and
 * its state, and runs the firmware upgrade check, which runs again on each
 * FirmwareUpgradeAvailableChanged. OK applies the changes and closes, while Cancel or any other
 * close reverts them. The first OnClosing also unsubscribes, saves the bounds and disposes the
 * view model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using ZalreRia.SharedComponents.Localization;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation
{
    /// <summary>
    /// An empty namespace keeps the serialized XML elements free of a namespace.
    /// </summary>
    [DataContract(Namespace = "")]
    internal class UiSettings
    {
        /// <summary>
        /// DataContractSerializer does not run constructors, so the same callback sets defaults
        /// (Rect.Empty, Maximized) for both new and deserialized instances. Members missing from
        /// stored XML keep these defaults.
        /// </summary>
        public UiSettings()
        {
            OnDeserializingCallback(new StreamingContext());
        }

        [OnDeserializing]
        void OnDeserializingCallback(StreamingContext c)
        {
            MainWindowArea = Rect.Empty;
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Holds fractions of the primary screen size, not pixels, as written in OnClosing and read
        /// in OnMainWindowLoaded.
        /// </summary>
        [DataMember]
        public Rect MainWindowArea { get; set; }

        [DataMember]
        public WindowState WindowState { get; set; }
    }

    public partial class MainWindow : Window
    {
        private const int WM_POWERBROADCAST = 536;

        readonly MainWindowViewModel _viewModel;
        readonly IErrorReportingService _errorReportingService;
        /// <summary>
        /// Serial numbers already alerted, in a list supplied by the caller. Adding a serial stops
        /// the dialog from reappearing for that tracker while the list is kept.
        /// </summary>
        private readonly IList<string> _firmwareUpgradeKnownEyeTrackerList;
        private EyetrackerFirmwareUpgradeAvailable _firmwareUpgradeDialog;

        /// <summary>
        /// _ignoreCloseHandler is set by OK so that closing skips Revert. _hasClosed limits the
        /// closing work to the first OnClosing call.
        /// </summary>
        bool _ignoreCloseHandler;
        bool _hasClosed;


        public MainWindow(LocalizedResourceManager resourceManager, IErrorReportingService errorReportingService, IList<string> firmwareUpgradeKnowEyeTrackerList)
        {
            if (resourceManager == null) throw new ArgumentNullException("resourceManager");
            if (errorReportingService == null) throw new ArgumentNullException("errorReportingService");
            if (firmwareUpgradeKnowEyeTrackerList == null) throw new ArgumentNullException("firmwareUpgradeKnowEyeTrackerList"); 

            _errorReportingService = errorReportingService;
            _firmwareUpgradeKnownEyeTrackerList = firmwareUpgradeKnowEyeTrackerList;
            InitializeComponent();

            Loaded += OnMainWindowLoaded;

            try
            {
                _viewModel = new MainWindowViewModel(resourceManager, errorReportingService);
                DataContext = _viewModel;
            }
            catch (Exception e)
            {
                // The error is logged and rethrown, so construction of the window fails.
                _errorReportingService.LogError("Error creating main view model.", e);
                throw;
            }
        }

        public MainWindowViewModel ViewModel
        {
            get { return _viewModel; }
        }

        internal UiSettings PersistedUiSettings
        {
            get
            {
                string settings;
                // Missing or undeserializable stored XML falls back to a default UiSettings. Only
                // SerializationException is caught here.
                if (Settings.CurrentUser.GetClientPropertyStore().TryGetValue("UiSettings", out settings))
                {
                    try
                    {
                        var serializer = new DataContractSerializer(typeof(UiSettings));
                        using (var s = new MemoryStream(Encoding.UTF8.GetBytes(settings)))
                        {
                            return (UiSettings)serializer.ReadObject(s);
                        }
                    }
                    catch (SerializationException e)
                    {
                        _errorReportingService.LogWarn("PersistedUiSettings.get failed.", e);
                    }
                }

                return new UiSettings();
            }

            set
            {
                if (value == null) throw new ArgumentNullException("value");
                
                var dict = Settings.CurrentUser.GetClientPropertyStore();
                var serializer = new DataContractSerializer(typeof(UiSettings));
                using (var s = new MemoryStream())
                {
                    serializer.WriteObject(s, value);
                    // The UTF-8 bytes from the serializer are turned back into a string for
                    // storage.
                    var str = new string(Encoding.UTF8.GetChars(s.ToArray()));
                    dict["UiSettings"] = str;
                }
                // The whole property dictionary is written back with the new entry.
                Settings.CurrentUser.UpdateClientPropertyStore(dict);
            }
        }

        internal IList<string> FirmwareUpgradeKnownEyeTrackerList
        {
            get { return _firmwareUpgradeKnownEyeTrackerList; }
        }

        private void AlertUserOnFirmwareUpgrade()
        {
            // When no upgrade is available any more, an open notice is closed and forgotten.
            if (!_viewModel.IsEyeTrackerFirmwareUpgradeAvailable)
            {
                if (_firmwareUpgradeDialog != null)
                {
                    _firmwareUpgradeDialog.Close();
                    _firmwareUpgradeDialog = null;
                }
                return;
            }

            // The key includes the new firmware version, so "do not show again" applies per
            // version and a newer version is announced again.
            var quenchKey = string.Format("{0}_{1}", "FirmwareUpgradeAvailable", _viewModel.GetNewEyeTrackerFirmwareVersion());
            if (IsQuenched(quenchKey))
                return;

            try
            {
                var serialNumber = _viewModel.EyeTrackerSerialNumber;
                // An empty serial shows nothing. The serial is added before the dialog is created,
                // so each tracker gets at most one notice per list even if showing it fails.
                if (!String.IsNullOrEmpty(serialNumber) && !_firmwareUpgradeKnownEyeTrackerList.Contains(serialNumber))
                {
                    _firmwareUpgradeKnownEyeTrackerList.Add(serialNumber);
                    _firmwareUpgradeDialog = new EyetrackerFirmwareUpgradeAvailable(quenchKey)
                    {
                        DataContext = new EyetrackerFirmwareAvailableViewModel(),
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    // Shown modeless with this window as owner, so the main window stays usable.
                    _firmwareUpgradeDialog.Show();
                }
            }
            catch (InvalidOperationException e)
            {
                _errorReportingService.LogWarn("Main window was being closed while opening firmware upgrade dialog", e);
            }
            catch (ArgumentException e)
            {
                _errorReportingService.LogWarn("ArgumentException trying to show firmware upgrade dialog", e);
            }
        }

        static bool IsQuenched(string quenchKey)
        {
            var quenchedMessages = Properties.Settings.Default.QuenchedMessageTypes;
            return quenchedMessages != null && quenchedMessages.Contains(quenchKey);
        }

        static bool IsInvalid(double p)
        {
            // Rejects NaN, infinite and negative values, which would give unusable window bounds.
            return double.IsNaN(p) || double.IsInfinity(p) || p < 0;
        }

        void OnMainWindowLoaded(object sender, RoutedEventArgs e)
        {
            var hWndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (hWndSource != null)
            {
                hWndSource.AddHook(WndProc);
            }

            var ui = PersistedUiSettings;

            if (!ui.MainWindowArea.IsEmpty)
            {
                if ( IsInvalid(ui.MainWindowArea.Left) ||
                     IsInvalid(ui.MainWindowArea.Right) ||
                     IsInvalid(ui.MainWindowArea.Top) ||
                     IsInvalid(ui.MainWindowArea.Bottom) )
                {
                    _errorReportingService.LogWarn("Invalid main window bounds.");
                }
                else
                {
                    WindowStartupLocation = WindowStartupLocation.Manual;

                    // Example: a stored Left of 0.25 on a 1920-wide screen gives 480.
                    Left = ui.MainWindowArea.Left * SystemParameters.PrimaryScreenWidth;
                    Top = ui.MainWindowArea.Top * SystemParameters.PrimaryScreenHeight;

                    Width = ui.MainWindowArea.Width * SystemParameters.PrimaryScreenWidth;
                    Height = ui.MainWindowArea.Height * SystemParameters.PrimaryScreenHeight;
                }
            }

            // A saved Minimized state is restored as Normal so the window does not open hidden.
            WindowState = ui.WindowState == WindowState.Minimized ? WindowState.Normal : ui.WindowState;

            AlertUserOnFirmwareUpgrade();

            // Subscribed after the first check, so later availability changes open or close the
            // notice.
            _viewModel.FirmwareUpgradeAvailableChanged += OnFirmwareUpgradeAvailableChanged;
        }

        private void OnFirmwareUpgradeAvailableChanged(object sender, EventArgs eventArgs)
        {
            AlertUserOnFirmwareUpgrade();
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // wParam 0x0004 is the system suspend notification.
            if (msg == WM_POWERBROADCAST && wParam.ToInt32() == 0x0004)
            {
                // Power management event - sleep mode
                ViewModel.IsConnected = false;
            }
            return IntPtr.Zero;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (!_hasClosed)
            {
                _hasClosed = true;

                // Closing without OK reverts the changes not yet applied in the view model.
                if (!_ignoreCloseHandler)
                {
                    if (_viewModel != null)
                        _viewModel.Revert();
                }

                if (_viewModel != null)
                    _viewModel.FirmwareUpgradeAvailableChanged -= OnFirmwareUpgradeAvailableChanged;

                try
                {
                    var uiSettings = PersistedUiSettings;
                    // While minimized, Left and Top do not reflect the restored position, so the
                    // previously stored values are kept. Example: Left 480 on a 1920-wide screen
                    // is stored as 0.25.
                    uiSettings.MainWindowArea = new Rect(
                        WindowState == WindowState.Minimized ? uiSettings.MainWindowArea.Left : Left / SystemParameters.PrimaryScreenWidth,
                        WindowState == WindowState.Minimized ? uiSettings.MainWindowArea.Top : Top / SystemParameters.PrimaryScreenHeight,
                        Width / SystemParameters.PrimaryScreenWidth,
                        Height / SystemParameters.PrimaryScreenHeight
                        );
                    uiSettings.WindowState = WindowState;
                    // The setter serializes the record and writes it to the property store.
                    PersistedUiSettings = uiSettings;
                }
                catch (QuavaRiaException x)
                {
                    _errorReportingService.LogWarn("QuavaRiaException while closing window", x);
                }
                catch (ArgumentNullException x)
                {
                    _errorReportingService.LogWarn("ArgumentNullException while closing window", x);
                }
                finally
                {
                    // Disposal sits in finally so it also happens when saving throws.
                    if (_viewModel != null)
                        _viewModel.Dispose();
                }
            }
            
            // The base handler runs on every call, including repeats after the first close.
            base.OnClosing(e);
        }

        void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Apply runs first, then the flag makes OnClosing skip Revert.
            _viewModel.Apply();
            _ignoreCloseHandler = true;
            Close();
        }

        void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // With _ignoreCloseHandler still false, OnClosing calls Revert.
            Close();
        }

        void OnApplyClick(object sender, RoutedEventArgs e)
        {
            _viewModel.Apply();
            // The window stays open, and the flag stays false, so a later Cancel or close still
            // calls Revert.
            _ignoreCloseHandler = false;
        }
    }
}
