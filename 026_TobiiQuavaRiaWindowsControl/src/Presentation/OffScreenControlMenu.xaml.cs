using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.WindowsControl.Utilities;
using Tobii.QuavaRia.WindowsControl.PresentationLogic;
using Tobii.QuavaRia.WindowsControl.Commands;
using Tobii.QuavaRia.Client.Interaction.Wpf;

namespace Tobii.QuavaRia.WindowsControl.Presentation
{
	/// <summary>
	/// Class responsible for caching the OffScreenMenu data.
	/// </summary>
	public partial class OffScreenControlMenu : OffScreenWindow
	{
		/// <summary>
		/// The minimum dimension used in the control bar when positioning toggle buttons
		/// </summary>
		public static readonly double MinDimension = 60D * ScreenUtilities.GetScreenDpiScaleFactor();

		/// <summary>
		/// The height of the control bar buttons
		/// </summary>
		public static readonly double ItemHeight = 100D * ScreenUtilities.GetScreenDpiScaleFactor();

		/// <summary>
		/// The width of the control bar buttons
		/// </summary>
		public static readonly double ItemWidth = 200D * ScreenUtilities.GetScreenDpiScaleFactor();

		/// <summary>
		/// Reusable dpi aware thickness and corner radius values.
		/// </summary>
		public static readonly double _five = 5D * ScreenUtilities.GetScreenDpiScaleFactor();
		/// <summary>
		/// These values are computed once at type initialization from the DPI scale factor read at
		/// that moment, so a later DPI change is not reflected until the process restarts.
		/// </summary>
		public static readonly double _ten = 10D * ScreenUtilities.GetScreenDpiScaleFactor();
		public static readonly double _fifteen = 15D * ScreenUtilities.GetScreenDpiScaleFactor();
		/// <summary>
		/// Thickness names list left, top, right, bottom in order; with a scale factor of 1.5,
		/// T5550 becomes 7.5, 7.5, 7.5, 0.
		/// </summary>
		public static readonly Thickness T5550 = new Thickness(_five, _five, _five, 0D);
		public static readonly Thickness T5055 = new Thickness(_five, 0D, _five, _five);
		public static readonly Thickness T0500 = new Thickness(0D, _five, 0D, 0D);
		public static readonly Thickness T5 = new Thickness(_five);
		/// <summary>
		/// A negative top margin pulls an element up over its neighbour by five scaled units.
		/// </summary>
		public static readonly Thickness T0m500 = new Thickness(0D, -_five, 0D, 0D);
		public static readonly Thickness T100100 = new Thickness(_ten, 0D, _ten, 0D);
		public static readonly Thickness T00015 = new Thickness(0D, 0D, 0D, _fifteen);
		public static readonly CornerRadius CR5500 = new CornerRadius(_five, _five, 0D, 0D);
		public static readonly CornerRadius CR0055 = new CornerRadius(0D, 0D, _five, _five);
		public static readonly CornerRadius CR5 = new CornerRadius(_five);

		/// <summary>
		///  The viewModel for the window
		/// </summary>
		private readonly ControlbarViewModel _viewModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="OffScreenControlMenu"/> class.
		/// </summary>
		/// <param name="menuViewModel">The viewModel for the window</param>
		public OffScreenControlMenu(ControlbarViewModel menuViewModel) : base(menuViewModel)
		{
			// The DataContext must be set before InitializeComponent so the DockSide bindings on
			// the close and undock images resolve on first load.
			DataContext = _viewModel = menuViewModel;
			InitializeComponent();
			// Height here is the value set by the XAML or the base class, not the measured size,
			// so it is NaN when the height is left to Auto and Top becomes NaN as well.
			Top = (SystemParameters.PrimaryScreenHeight / 2) - (this.Height / 2);
			// Keeps the window responsive to gaze interaction regardless of the interaction state
			// of other windows.
			WindowBoundInteraction.SetAlwaysInteractive(this, true);
            ResizeMode = System.Windows.ResizeMode.NoResize;
		}

		/// <summary>
		/// Gets the document area where the off-screen UI animation is targeted. 
		/// Used by the OffScreenWindow class for centering the window. 
		/// </summary>
		/// <returns></returns>
		protected override Point GetAnimationTargetCenterPoint()
		{
			// Origin is where the menu was triggered; only its coordinate along the docked edge is
			// used to pick a third of that edge.
			var origin = _viewModel.Origin;

			if(_viewModel.DockSide.HasValue)
			{
				switch(_viewModel.DockSide.Value)
				{
					case Dock.Left:
						double left = ActualWidth / 2;
						// The screen edge is split into thirds and the menu centres on the middle
						// of the third containing the origin; with a 1080 high screen, origin Y
						// 500 falls in 360 to 720 and the centre Y is 540.
						if(origin.Y < SystemParameters.PrimaryScreenHeight / 3)
						{
							// Half the actual width is subtracted so the returned centre lies
							// outside the left edge, leaving the window fully off screen before it
							// slides in.
							return new Point(-left, SystemParameters.PrimaryScreenHeight / 6);
						}
						else if(origin.Y < 2 * SystemParameters.PrimaryScreenHeight / 3)
						{
							return new Point(-left, SystemParameters.PrimaryScreenHeight / 2);
						}
						else
						{
							return new Point(-left, 5 * SystemParameters.PrimaryScreenHeight / 6);
						}
					case Dock.Right:
						double right = ActualWidth / 2;
						// Same thirds rule as the left side, with the centre pushed past the right
						// edge by half the window width.
						if(origin.Y < SystemParameters.PrimaryScreenHeight / 3)
						{
							return new Point(SystemParameters.PrimaryScreenWidth + right, SystemParameters.PrimaryScreenHeight / 6);
						}
						else if(origin.Y < 2 * SystemParameters.PrimaryScreenHeight / 3)
						{
							return new Point(SystemParameters.PrimaryScreenWidth + right, SystemParameters.PrimaryScreenHeight / 2);
						}
						else
						{
							return new Point(SystemParameters.PrimaryScreenWidth + right, 5 * SystemParameters.PrimaryScreenHeight / 6);
						}
					case Dock.Top:
						double top = ActualHeight / 2;
						// For top and bottom docking the thirds split the screen width, and half
						// the actual height pushes the centre past the edge.
						if(origin.X < SystemParameters.PrimaryScreenWidth / 3)
						{
							return new Point(SystemParameters.PrimaryScreenWidth / 6, -top);
						}
						else if(origin.X < 2 * SystemParameters.PrimaryScreenWidth / 3)
						{
							return new Point(SystemParameters.PrimaryScreenWidth / 2, -top);
						}
						else
						{
							return new Point(5 * SystemParameters.PrimaryScreenWidth / 6, -top);
						}
					case Dock.Bottom:
						double bottom = ActualHeight / 2;
						if(origin.X < SystemParameters.PrimaryScreenWidth / 3)
						{
							return new Point(SystemParameters.PrimaryScreenWidth / 6, SystemParameters.PrimaryScreenHeight + bottom);
						}
						else if(origin.X < 2 * SystemParameters.PrimaryScreenWidth / 3)
						{
							return new Point(SystemParameters.PrimaryScreenWidth / 2, SystemParameters.PrimaryScreenHeight + bottom);
						}
						else
						{
							return new Point(5 * SystemParameters.PrimaryScreenWidth / 6, SystemParameters.PrimaryScreenHeight + bottom);
						}
				}
				
			}
			// With no dock side, or a value outside the four cases, the centre falls back to the
			// screen origin.
			return new Point();
		}

		/// <summary>
		/// Event handler for OffScreenControlMenu.
		/// This method is called when we get focus enter on sub controls inside the main window.
		/// This will cause the view model to stop timer tracking and the menu will be open as long
		/// as any sub control have focus.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OnChildFocusEnter(object sender, RoutedEventArgs e)
		{
			//Disable timer tracking.
			SuspendCloseTimer();
		}

		/// <summary>
		/// Handles the Click event of the PART_ToggleButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void PART_ToggleButton_Activate(object sender, RoutedEventArgs e)
		{
			// The sender is the RadioButton from the item template; RadioButton derives from
			// ToggleButton, so the cast holds.
			var itemContainer = ((ToggleButton)sender).FindAncestorOrSelf<ListBoxItem>();
			// Selection is set here instead of through IsChecked because that binding is one way
			// from IsSelected.
			itemContainer.IsSelected = true;

			// Tag is bound in the container style to the owning ListBox, which gives access to the
			// group without walking the tree again.
			var listBox = (ListBox)itemContainer.Tag;
			// For a click command group the selection is then replaced by the view model's current
			// click command, so the highlighted item follows the view model and not necessarily
			// the item just activated.
			if(((SelectableCommandGroup)listBox.DataContext).Type == CommandGroupType.Button)
				listBox.SelectedValue = _viewModel.SelectedClickButtonCommand;

			// Any choice from a command group closes the menu straight away.
			this._viewModel.CloseOffScreenWindow(OffScreenMenuCloseReason.Normal);
		}

		/// <summary>
		/// Handles the PreviewMouseDown event of the PART_ToggleButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		private void PART_ToggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Marking the mouse press as handled stops the RadioButton from toggling itself, so a
			// mouse click goes through the same path as a gaze activation.
			e.Handled = true;
			this.PART_ToggleButton_Activate(sender, new RoutedEventArgs());
		}

		/// <summary>
		/// Event handler for magnifier control menu.
		/// This method is called when the user activates the magnifier control button by gaze; a
		/// mouse click runs the button's command itself.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OnMagnifierToggleButtonActivated(object sender, RoutedEventArgs args)
		{
			this._viewModel.ToggleMagnifierCommand.Execute(null);
			this._viewModel.CloseOffScreenWindow(OffScreenMenuCloseReason.Normal);
		}

		/// <summary>
		/// Event handler for the close and undock buttons.
		/// This method is called when the user activates one of them by gaze; it runs the
		/// button's command, as a mouse click does.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void OnCommandButtonActivated(object sender, RoutedEventArgs args)
		{
			((Button)sender).Command.Execute(null);
		}

		/// <summary>
		/// Called when [off screen window closed].
		/// </summary>
		/// <param name="reason">The reason.</param>
		protected override void OnOffScreenWindowClosed(OffScreenMenuCloseReason reason)
		{
			// A Custom close reason is passed to the base class as Normal, so the base never sees
			// Custom from this menu.
			if(reason == OffScreenMenuCloseReason.Custom)
				reason = OffScreenMenuCloseReason.Normal;

			base.OnOffScreenWindowClosed(reason);
		}
	}

	/// <summary>
	/// Converter for close button
	/// </summary>
	public class CloseButtonImageConverter : IValueConverter
	{
		/// <summary>
		/// Converts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null or non-Dock value, such as an unset DockSide, falls through to the up arrow.
			if(value is Dock)
			{
				switch((Dock)value)
				{
					case Dock.Left:
						return new BitmapImage(new Uri("images/leftarrow.png", UriKind.RelativeOrAbsolute));
					case Dock.Top:
						return new BitmapImage(new Uri("images/uparrow.png", UriKind.RelativeOrAbsolute));
					case Dock.Right:
						return new BitmapImage(new Uri("images/rightarrow.png", UriKind.RelativeOrAbsolute));
					case Dock.Bottom:
						return new BitmapImage(new Uri("images/downarrow.png", UriKind.RelativeOrAbsolute));
				}
			}
			// A new BitmapImage is created on every conversion, and the relative URI is resolved
			// against the application.
			return new BitmapImage(new Uri("images/uparrow.png", UriKind.RelativeOrAbsolute));
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Converter for undock button
	/// </summary>
	public class UndockButtonImageConverter : IValueConverter
	{
		/// <summary>
		/// Converts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Any value that is not a Dock falls back to the up undock image, the same as the
			// close button converter.
			if(value is Dock)
			{
				switch((Dock)value)
				{
					case Dock.Top:
						return new BitmapImage(new Uri("images/upundock.png", UriKind.RelativeOrAbsolute));
					case Dock.Left:
						return new BitmapImage(new Uri("images/leftundock.png", UriKind.RelativeOrAbsolute));
					case Dock.Right:
						return new BitmapImage(new Uri("images/rightundock.png", UriKind.RelativeOrAbsolute));
					case Dock.Bottom:
						return new BitmapImage(new Uri("images/downundock.png", UriKind.RelativeOrAbsolute));
				}
			}
			return new BitmapImage(new Uri("images/upundock.png", UriKind.RelativeOrAbsolute));
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
