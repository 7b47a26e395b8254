/*
 * The control bar: a small topmost window listing the control bar view model's menu items (the
 * click button and click method groups and the commands). It is centred on the view model's menu
 * centre point, keeps the view model's off-screen region on its bounds, and keeps its place in the
 * user's Windows Control settings.
 */
namespace Tobii.QuavaRia.WindowsControl.Presentation
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.PlatformServices.Win32;
    using Tobii.QuavaRia.WindowsControl.PresentationLogic;

    public class Controlbar : Window
    {
        private readonly ControlbarViewModel _viewModel;

        public Controlbar(ControlbarViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            _viewModel = viewModel;
            DataContext = _viewModel;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            MaxWidth = ControlbarViewModel.MaxBarWidth;
            MaxHeight = ControlbarViewModel.MaxBarHeight;

            var items = new ItemsControl { ItemsSource = _viewModel.MenuItems };
            items.ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            Content = items;

            Loaded += (s, e) => NativeMethods.SetHiddenOwnerTopmost(this);
            LocationChanged += (s, e) => _viewModel.UpdateOffScreenRegion(this.ActualRect());
            SizeChanged += (s, e) => _viewModel.UpdateOffScreenRegion(this.ActualRect());
            _viewModel.MenuCenterPointChanged += (s, e) => Dispatcher.BeginInvoke(new Action(CenterOnMenuCenterPoint));
            Activated += (s, e) => _viewModel.InvokeControlbarFocused();
        }

        /// <summary>
        /// Places the bar where the settings keep it, or at the top centre of the primary screen.
        /// </summary>
        public void UpdateFromSettings(WindowsControlSettings settings)
        {
            var rect = settings.ControlbarDockRect;
            _viewModel.MenuCenterPoint = rect.IsEmpty
                ? new Point(SystemParameters.PrimaryScreenWidth / 2.0, 0.0)
                : new Point(rect.X + rect.Width / 2.0, rect.Y + rect.Height / 2.0);
            CenterOnMenuCenterPoint();
        }

        /// <summary>
        /// Keeps the bar's place in the current user's settings.
        /// </summary>
        public void SaveDockRect()
        {
            var settings = _viewModel.GetWindowsControlSettings();
            settings.ControlbarDockRect = this.ActualRect();
            _viewModel.UpdateSettings(settings);
        }

        /// <summary>
        /// Keeps the bar's place in the settings of the given user (the profile being left).
        /// </summary>
        public void SaveDockRectForUser(string userName, WindowsControlSettings settings)
        {
            settings.ControlbarDockRect = this.ActualRect();
            _viewModel.UpdateSettings(userName, settings);
        }

        private void CenterOnMenuCenterPoint()
        {
            var center = _viewModel.MenuCenterPoint;
            var width = double.IsNaN(ActualWidth) ? 0.0 : ActualWidth;
            var height = double.IsNaN(ActualHeight) ? 0.0 : ActualHeight;
            Left = Math.Max(0.0, Math.Min(center.X - width / 2.0, SystemParameters.PrimaryScreenWidth - width));
            Top = Math.Max(0.0, Math.Min(center.Y - height / 2.0, SystemParameters.PrimaryScreenHeight - height));
        }
    }
}
