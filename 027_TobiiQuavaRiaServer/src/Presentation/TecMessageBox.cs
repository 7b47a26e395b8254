using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tobii.QuavaRia.Client.Interaction.Wpf;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Win32;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;

namespace Tobii.QuavaRia.Server.Presentation
{
    public partial class TecMessageBox : Window
    {
        private const int GwlStyle = -16;
        private const int WsMaximizeBox = 0x00010000;
        private const int WsSysMenu = 0x00080000;

        internal TecMessageBox(bool isModal)
        {
            InitializeComponent();
            IsModal = isModal;
            ViewModel = new TecMessageBoxViewModel();
            DataContext = ViewModel;
            Loaded += OnWindowLoaded;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (IsModal)
            {
                // Topmost window without system menu and maximize box, not shown in the task bar.

                var nativeInteropHelper = new WindowInteropHelper(this);
                // Remove the system menu and the maximize box
                int windowStyle = User32.GetWindowLong(nativeInteropHelper.Handle, GwlStyle);
                windowStyle &= ~(WsSysMenu | WsMaximizeBox);
                User32.SetWindowLong(nativeInteropHelper.Handle, GwlStyle, windowStyle);

                Topmost = true;
                ShowInTaskbar = false;
                NativeMethods.SetHiddenOwnerTopmost(this);
            }
        }

        public bool Quench
        {
            get { return (ViewModel != null) && ViewModel.Quench; }
        }

        private TecMessageBoxViewModel ViewModel { get; set; }

        private void OnButtonClick(object sender, RoutedActivateEventArgs e)
        {
            var button = (Button) sender;

            if (IsModal)
            {
                if (button.IsCancel)
                {
                    DialogResult = false;
                }
                else
                {
                    DialogResult = true;
                }
            }
            else
            {
                Close();
            }
        }

        private bool IsModal { get; set; }

        private void OnHeaderTemplateLoaded(object sender, RoutedEventArgs e)
        {
            var icon = sender as Border;
            if (icon != null)
            {
                var parent = icon.TemplatedParent as ContentPresenter;
                if (parent != null)
                {
                    parent.ClipToBounds = false;
                    parent.HorizontalAlignment = HorizontalAlignment.Stretch;
                }
            }
        }

        public static TecMessageBox ShowNonModal(string message, string caption, bool enableQuenching,
            MessageBoxButton button, TecMessageBoxSeverity severity, Window owner,
            IErrorReportingService errorReportingService)
        {
            TecMessageBox messageBox = Create(message, caption, button, severity, owner, errorReportingService, false);
            if (messageBox != null)
            {
                messageBox.ViewModel.EnableQuenching = enableQuenching;
                messageBox.IsModal = false;
                messageBox.Show();
            }

            return messageBox;
        }

        public static bool? Show(string message, string caption, MessageBoxButton button,
            TecMessageBoxSeverity severity, Window owner, IErrorReportingService errorReportingService)
        {
            return Show(message, caption, button, severity, owner, errorReportingService, null, null);
        }

        public static bool? Show(string message, string caption, MessageBoxButton button,
            TecMessageBoxSeverity severity, Window owner, IErrorReportingService errorReportingService,
            TimeSpan? timeout, bool? timeoutResult)
        {
            var dialogResult = default(bool?);

            TecMessageBox messageBox = Create(message, caption, button, severity, owner, errorReportingService, true);
            if (messageBox != null)
            {
                dialogResult = messageBox.ShowModalDialog(timeout, timeoutResult);
            }

            return dialogResult;
        }

        private static TecMessageBox Create(string message, string caption, MessageBoxButton button,
            TecMessageBoxSeverity severity, Window owner, IErrorReportingService errorReportingService, bool isModal)
        {
            if (severity == TecMessageBoxSeverity.Debug)
            {
                return null;
            }

            var messageBox = new TecMessageBox(isModal);

            // Find and use a localized Caption if it exists
            var messageBoxCaption = (string) messageBox.TryFindResource(caption);
            if (messageBoxCaption != null)
                caption = messageBoxCaption;
            else
                errorReportingService.LogWarn("Failed to find localized caption");

            // Find and use a localized Message if it exists
            var messageBoxMessage = (string) messageBox.TryFindResource(message);
            if (messageBoxMessage != null)
                message = messageBoxMessage;
            else
                errorReportingService.LogDebug("Failed to find localized message");

            switch (severity)
            {
                case TecMessageBoxSeverity.Error:
                    messageBox.ViewModel.Image = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Error.Handle,
                        System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case TecMessageBoxSeverity.Question:
                    messageBox.ViewModel.Image = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Question.Handle,
                        System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case TecMessageBoxSeverity.Warning:
                    messageBox.ViewModel.Image = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Warning.Handle,
                        System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case TecMessageBoxSeverity.Information:
                    messageBox.ViewModel.Image = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Information.Handle,
                        System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    break;
                case TecMessageBoxSeverity.None:
                    break;
                default:
                    return null;
            }

            switch (button)
            {
                case MessageBoxButton.OK:
                    messageBox._buttonHost.Template = (ControlTemplate) messageBox.FindResource("OkTemplate");
                    break;
                case MessageBoxButton.OKCancel:
                    messageBox._buttonHost.Template = (ControlTemplate) messageBox.FindResource("OkCancelTemplate");
                    break;
                case MessageBoxButton.YesNo:
                    messageBox._buttonHost.Template = (ControlTemplate) messageBox.FindResource("YesNoTemplate");
                    break;
                case MessageBoxButton.YesNoCancel:
                    messageBox._buttonHost.Template = (ControlTemplate) messageBox.FindResource("YesNoCancelTemplate");
                    break;
                default:
                    return null;
            }

            messageBox.ViewModel.Caption = caption;
            messageBox.ViewModel.Message = message;
            messageBox.Owner = owner;

            return messageBox;
        }

        public static bool? ShowDebug(string message, IErrorReportingService errorReportingService)
        {
            return ShowDebug(message, null, errorReportingService);
        }

        public static bool? ShowDebug(string message, Window owner, IErrorReportingService errorReportingService)
        {
            return Show(message, "Common_Debug", MessageBoxButton.OK, TecMessageBoxSeverity.Debug, owner,
                errorReportingService);
        }

        public static bool? ShowInfo(string message, IErrorReportingService errorReportingService)
        {
            return ShowInfo(message, null, errorReportingService);
        }

        public static bool? ShowInfo(string message, Window owner, IErrorReportingService errorReportingService)
        {
            return Show(message, "Common_Information", MessageBoxButton.OK, TecMessageBoxSeverity.Information,
                owner, errorReportingService);
        }

        public static bool? ShowWarn(string message, IErrorReportingService errorReportingService)
        {
            return ShowWarn(message, null, errorReportingService);
        }

        public static bool? ShowWarn(string message, Window owner, IErrorReportingService errorReportingService)
        {
            return Show(message, "Common_Warning", MessageBoxButton.OK, TecMessageBoxSeverity.Warning, owner,
                errorReportingService);
        }

        public static bool? ShowQuenchableError(string message, out bool quench, out TecMessageBox messageBox,
            IErrorReportingService errorReportingService)
        {
            quench = false;

            var dialogResult = default(bool?);

            messageBox = Create(message, "Common_Error", MessageBoxButton.OK, TecMessageBoxSeverity.Error, null,
                errorReportingService, true);
            if (messageBox != null)
            {
                messageBox.ViewModel.EnableQuenching = true;

                dialogResult = messageBox.ShowDialog();
                quench = messageBox.ViewModel.Quench;
            }

            return dialogResult;
        }

        public static bool? ShowError(string message, IErrorReportingService errorReportingService)
        {
            return ShowError(message, null, errorReportingService);
        }

        public static bool? ShowError(string message, Window owner, IErrorReportingService errorReportingService)
        {
            return Show(message, "Common_Error", MessageBoxButton.OK, TecMessageBoxSeverity.Error, owner,
                errorReportingService);
        }

        public static bool? ShowQuestion(string message, string caption, IErrorReportingService errorReportingService)
        {
            return ShowQuestion(message, caption, null, errorReportingService, null, null);
        }

        public static bool? ShowQuestion(string message, string caption, Window owner,
            IErrorReportingService errorReportingService, TimeSpan? timeout, bool? timeoutDialogResult)
        {
            return Show(message, caption, MessageBoxButton.YesNo, TecMessageBoxSeverity.Question,
                owner, errorReportingService, timeout, timeoutDialogResult);
        }
    }
}
