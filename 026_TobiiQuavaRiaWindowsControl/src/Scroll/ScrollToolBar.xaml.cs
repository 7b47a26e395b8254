/*
 * Keeps a borderless topmost window pinned to the upper right corner of the view model's scroll
 * area and turns its toolbar actions into calls back to the view model. The constructor subscribes
 * to the view model, and its property changes drive UpdateVisibility and UpdateLocation, while its
 * Closing event closes the window. Gaze activation, Click and PreviewMouseDown all reach
 * ExecuteCommand, which hands the pressed button's ToolBarAction to the view model. Gaze entering
 * or leaving the window animates opacity between the shared gaze and idle values.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Win32;

namespace Tobii.QuavaRia.WindowsControl.Scroll
{
    /// <summary>
    /// Interaction logic for ScrollToolBar.xaml.
    /// </summary>
    public partial class ScrollToolBar : Window
    {
        /// <summary>
        /// Stays null with the parameterless constructor, which only loads the markup, so the
        /// update methods need the other constructor.
        /// </summary>
        private readonly ScrollToolBarViewModel _viewModel;
        /// <summary>
        /// May be null; UpdateVisibility checks it before logging.
        /// </summary>
        private readonly IErrorReportingService _errorReportingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollToolBar"/> class.
        /// </summary>
        public ScrollToolBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollToolBar"/> class.
        /// </summary>
        /// <param name="viewModel">The view model to use.</param>
        /// <param name="errorReportingService">The error reporting service this class should use.</param>
        public ScrollToolBar(ScrollToolBarViewModel viewModel, IErrorReportingService errorReportingService)
        {
            InitializeComponent();

            _errorReportingService = errorReportingService;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.Closing += ViewModelClosing;
            // Setting the DataContext lets the ToolBarActions binding fill the buttons.
            DataContext = _viewModel;

            // PropertyChanged only reports later changes, so the starting state is applied here.
            UpdateVisibility();
            UpdateLocation();
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a content object.
        /// </summary>
        /// <param name="availableSize">The size this window can obtain.</param>
        /// <returns>The size this element determines to be appropriate.</returns>
        protected override Size ArrangeOverride(Size availableSize)
        {
            Size desiredSize = base.ArrangeOverride(availableSize);
            // Re-placing after every arrange keeps the right edge aligned when the toolbar's width
            // changes.
            UpdateLocation();
            return desiredSize;
        }

        private void UpdateVisibility()
        {
            // PropertyChanged may arrive on another thread, so the call is re-run synchronously on
            // the window's dispatcher, and this call returns so the body runs once.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(UpdateVisibility));
                return;
            }

            Visibility visibility = _viewModel.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            try
            {
                Visibility = visibility;

                UpdateLocation();
            }
            catch (InvalidOperationException exception)
            {
                // Without a service the exception is swallowed, and the window keeps its old
                // visibility.
                if (_errorReportingService != null)
                {
                    _errorReportingService.LogWarn("Failed to set scroll toolbar visibility to: " + visibility,
                                              exception);
                }
            }
        }

        private void UpdateLocation()
        {
            Rect scrollArea = _viewModel.ScrollArea;
            // Measuring with unbounded space gives the natural width. For example, a scroll area
            // whose right edge is 800 and a width of 120 give Left 680.
            var size = new Size(double.PositiveInfinity, double.PositiveInfinity);
            _toolBar.Measure(size);
            Left = scrollArea.Right - _toolBar.DesiredSize.Width;
            Top = scrollArea.Top;
        }

        /// <summary>
        /// Called when the <see cref="Window.Left"/> and <see cref="Window.Top"/> properties value change.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Every move raises the window above the others again.
            WindowExtensions.BringToTop(this);
        }

        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Names are compared with the enum member names, and any other property is ignored.
            if (e.PropertyName == ScrollToolBarViewModel.Properties.IsVisible.ToString())
            {
                UpdateVisibility();
                return;
            }

            if (e.PropertyName == ScrollToolBarViewModel.Properties.ScrollArea.ToString())
            {
                UpdateLocation();
                return;
            }
        }

        private void ViewModelClosing(object sender, EventArgs e)
        {
            Close();
        }

        private void ExecuteCommand(FrameworkElement sourceElement)
        {
            if (sourceElement == null)
            {
                throw new ArgumentNullException("sourceElement");
            }

            // The template gives each button one ToolBarAction as its DataContext; any other item
            // type makes this cast throw.
            _viewModel.Execute((ToolBarAction)sourceElement.DataContext);
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            ExecuteCommand(element);
        }

        private void InteractionWindowFocusEnter(object sender, RoutedEventArgs e)
        {
            BeginOpacityAnimation(SharedAnimationConstants.WindowGazeOpacity, SharedAnimationConstants.WindowOpacityChangeDuration);
        }

        private void InteractionWindowFocusLeave(object sender, RoutedEventArgs e)
        {
            BeginOpacityAnimation(SharedAnimationConstants.WindowIdleOpacity, SharedAnimationConstants.WindowOpacityChangeDuration);
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled keeps the button's own mouse handling from raising Click,
            // so a mouse press runs the action once, on press.
            e.Handled = true;
            var element = sender as FrameworkElement;
            ExecuteCommand(element);
        }

        private void BeginOpacityAnimation(double to, Duration duration)
        {
            // No From value is given, so a new animation replaces the running one and starts from
            // the current opacity, and a quick enter then leave fades back smoothly.
            var opacityAnimation = new DoubleAnimation(to, duration);
            BeginAnimation(OpacityProperty, opacityAnimation);
        }
    }
}
