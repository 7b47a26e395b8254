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
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.PlatformServices.Win32;
    using Tobii.QuavaRia.WindowsControl.Presentation.Converters;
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
            items.ItemTemplateSelector = new ControlBarItemTemplateSelector();
            Resources["selectableCommandGroupTemplate"] = CommandGroupTemplate();
            Resources["addSignTemplate"] = AddSignTemplate();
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

        /// <summary>
        /// A command group: its name above its commands, listed by name; the selected command is
        /// the group's, so choosing one sets the click button or method.
        /// </summary>
        private static DataTemplate CommandGroupTemplate()
        {
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            var commands = new FrameworkElementFactory(typeof(ListBox));
            commands.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Commands"));
            commands.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedCommand"));
            commands.SetValue(ItemsControl.DisplayMemberPathProperty, "Name");
            var group = new FrameworkElementFactory(typeof(StackPanel));
            group.AppendChild(name);
            group.AppendChild(commands);
            return new DataTemplate { VisualTree = group };
        }

        private static DataTemplate AddSignTemplate()
        {
            var sign = new FrameworkElementFactory(typeof(TextBlock));
            sign.SetValue(TextBlock.TextProperty, "+");
            return new DataTemplate { VisualTree = sign };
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
