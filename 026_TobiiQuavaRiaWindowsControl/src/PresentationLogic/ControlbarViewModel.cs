/*
 * A view model for a dockable control bar that mirrors a WindowsControlStateMachine into bindable
 * properties and commands. The constructor subscribes to the state machine's change events and
 * turns each into PropertyChanged or group notifications, while the commands and selection setters
 * write user choices back into the state machine. MenuItems holds two SelectableCommandGroup
 * instances, which read and write the selection through this class's SelectedClickButtonCommand
 * and SelectedClickMethodCommand properties. Gaze points arrive through Coordinate and move
 * MenuCenterPoint while a menu move is ongoing. UpdateOffScreenRegion works out the docking from
 * the menu's bounds, and settings calls are passed straight to the server facade.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Utilities;
using Tobii.QuavaRia.WindowsControl.Commands;
using Tobii.QuavaRia.WindowsControl.Utilities;
using WindowsControlSettings = Tobii.QuavaRia.Common.WindowsControlSettings;
using InteractionMode = Tobii.QuavaRia.Common.Data.InteractionMode;

namespace Tobii.QuavaRia.WindowsControl.PresentationLogic
{
	public class ControlbarViewModel : OffScreenWindowViewModel
	{
		#region Fields

		/// <summary>
		/// Computed once when the class is first used, so a later resolution change is not
		/// reflected; for example, a 1920-pixel-wide primary screen gives 640.
		/// </summary>
		public static readonly double MaxBarWidth = SystemParameters.PrimaryScreenWidth / 3.0;
		public static readonly double MaxBarHeight = SystemParameters.PrimaryScreenHeight / 3.0;

		private readonly WindowsControlStateMachine _stateMachine;
		private readonly IServerFacade _server;
		/// <summary>
		/// Starts false and is set only from OnCurrentInteractionModeChanged, so it follows the
		/// mode only after the first mode change event.
		/// </summary>
		private bool _isEyeTrackingPaused;
		private Point _menuCenterPoint;
		private ICommand _undockCommand;
		private ICommand _togglePauseCommand;
		private ICommand _hideCommand;
		private ICommand _toggleMagnifierCommand;
		private ICommand _toggleMoveMenuCommand;
		/// <summary>
		/// Kept as a field because OnCurrentInteractionMethodChanged must notify it; the button
		/// group stays local and is reached only through closures.
		/// </summary>
		private readonly SelectableCommandGroup _methodCommands;
		/// <summary>
		/// Filled in the constructor in display order: the button group, then the
		/// ControlbarMenuItems.AddSign item, then the method group.
		/// </summary>
		private readonly ObservableCollection<object> _menuItems = new ObservableCollection<object>();

		#endregion

		#region Events

		public event Action ControlbarFocused;

		public event EventHandler MenuCenterPointChanged;

		#endregion


		#region Constructor

		internal ControlbarViewModel( WindowsControlStateMachine state, IServerFacade server )
			: base( server )
		{
			_stateMachine = state;
			_server = server;

			_stateMachine.CurrentInteractionMethodChanged += OnCurrentInteractionMethodChanged;
			_stateMachine.CurrentInteractionModeChanged += OnCurrentInteractionModeChanged;

			// Click method changes also notify _methodCommands through a second handler added
			// further down; handlers run in the order they were subscribed.
			_stateMachine.CurrentClickMethodChanged += ( s, e ) => OnPropertyChanged( this.Property( () => SelectedClickMethodCommand ) );
			_stateMachine.CurrentClickButtonChanged += ( s, e ) => OnPropertyChanged( this.Property( () => SelectedClickButtonCommand ) );

			_stateMachine.OngoingOperationChanged += ( s, e ) => OnPropertyChanged( this.Property( () => IsCurrentlyMovingMenu ) );

			TecClient.CurrentCultureChanged += OnCurrentCultureChanged;

			UndockCommand = new DelegateCommand( () => CloseOffScreenWindow( OffScreenMenuCloseReason.Custom ) );

			// Any mode other than Normal switches to Normal, and Normal switches to Pause, so from
			// Pause the command resumes.
			TogglePauseCommand = new DelegateCommand( () => StateMachine.CurrentInteractionMode = StateMachine.CurrentInteractionMode != InteractionMode.Normal ? InteractionMode.Normal : InteractionMode.Pause );

			HideCommand = new DelegateCommand( () => CloseOffScreenWindow( OffScreenMenuCloseReason.Normal ) );

			ToggleMagnifierCommand = new DelegateCommand( () => StateMachine.IsMagnifierEnabled = !StateMachine.IsMagnifierEnabled );

			// The move starts only when no other operation is running; otherwise the command does
			// nothing, and it never ends a move itself.
			ToggleMoveMenuCommand = new DelegateCommand( () =>
			{
				if ( StateMachine.OngoingOperation == WindowsControlOperations.None )
				{
					StateMachine.OngoingOperation = WindowsControlOperations.MovingTheWindowsControlMenu;
				}
			} );

			// The group reads and writes its selection through these delegates, so selecting a
			// command here goes through the SelectedClickButtonCommand setter into the state
			// machine.
			var buttonCommands = new SelectableCommandGroup( () => SelectedClickButtonCommand, ( value ) => SelectedClickButtonCommand = value, CommandGroupType.Button, "Common_Button" )
			{
				Commands =
				{
					WindowsControlCommands.LeftMouseButton,
					WindowsControlCommands.RightMouseButton
				}
			};

			_menuItems.Add( buttonCommands );
			_menuItems.Add( ControlbarMenuItems.AddSign );

			_methodCommands = new SelectableCommandGroup( () => SelectedClickMethodCommand, ( value ) => SelectedClickMethodCommand = value, CommandGroupType.Method, "Common_Function" )
			{
				Commands =
				{
					WindowsControlCommands.MoveOnly,
					WindowsControlCommands.Disabled,
					WindowsControlCommands.SingleClick,
					WindowsControlCommands.DoubleClick,
					WindowsControlCommands.DragClick
				}
			};
			_menuItems.Add( _methodCommands );

			// Registered after the group exists, because the lambda needs the instance; selection
			// highlights refresh whenever the state machine changes.
			_stateMachine.CurrentClickMethodChanged += ( s, e ) => _methodCommands.NotifySelectedCommandChanged();
			_stateMachine.CurrentClickButtonChanged += ( s, e ) => buttonCommands.NotifySelectedCommandChanged();


			IsOffScreenRegionAlwaysInteractive = true;
		}
		#endregion

		#region Command properties

		public ICommand UndockCommand
		{
			get { return _undockCommand; }
			set
			{
				// The comparison is by reference, so PropertyChanged is raised only when a
				// different command instance is assigned.
				if ( value != _undockCommand )
				{
					_undockCommand = value;
					OnPropertyChanged( this.Property( () => UndockCommand ) );
				}
			}
		}

		public ICommand TogglePauseCommand
		{
			get { return _togglePauseCommand; }
			set
			{
				if ( value != _togglePauseCommand )
				{
					_togglePauseCommand = value;
					OnPropertyChanged( this.Property( () => TogglePauseCommand ) );
				}
			}
		}

		public ICommand HideCommand
		{
			get { return _hideCommand; }
			set
			{
				if ( value != _hideCommand )
				{
					_hideCommand = value;
					OnPropertyChanged( this.Property( () => HideCommand ) );
				}
			}
		}

		public ICommand ToggleMagnifierCommand
		{
			get { return _toggleMagnifierCommand; }
			set
			{
				if ( value != _toggleMagnifierCommand )
				{
					_toggleMagnifierCommand = value;
					OnPropertyChanged( this.Property( () => ToggleMagnifierCommand ) );
				}
			}
		}

		public ICommand ToggleMoveMenuCommand
		{
			get { return _toggleMoveMenuCommand; }
			set
			{
				if ( value != _toggleMoveMenuCommand )
				{
					_toggleMoveMenuCommand = value;
					OnPropertyChanged( this.Property( () => ToggleMoveMenuCommand ) );
				}
			}
		}

		#endregion

		#region Public properties

		public WindowsControlStateMachine StateMachine
		{
			get { return _stateMachine; }
		}

		/// <summary>
		/// Derived from the state machine on every read; the OngoingOperationChanged handler in the
		/// constructor raises its change notification.
		/// </summary>
		public bool IsCurrentlyMovingMenu
		{
			get
			{
				return _stateMachine.OngoingOperation == WindowsControlOperations.MovingTheWindowsControlMenu;
			}
		}

		public bool IsEyeTrackingPaused
		{
			get { return _isEyeTrackingPaused; }
			// Raises PropertyChanged on every assignment, even when the value is unchanged.
			private set
			{
				_isEyeTrackingPaused = value;
				OnPropertyChanged( this.Property( () => IsEyeTrackingPaused ) );
			}
		}

		public Point MenuCenterPoint
		{
			get
			{
				return _menuCenterPoint;
			}
			set
			{
				// Only an actual change raises MenuCenterPointChanged; PropertyChanged is not
				// raised for this property.
				if ( _menuCenterPoint != value )
				{
					_menuCenterPoint = value;

					if ( MenuCenterPointChanged != null )
						MenuCenterPointChanged( this, EventArgs.Empty );
				}
			}
		}

		public ObservableCollection<object> MenuItems
		{
			get { return _menuItems; }
		}
		#endregion Public properties

		#region Non-bindable Methods

		/// <summary>
		/// The region is enabled only while the bar is docked and mouse control is on; the centre
		/// of the menu bounds becomes its origin. The bar is docked on the primary screen's edge it
		/// touches (the top first, as it starts there), and the menu slides in from that side.
		/// </summary>
		internal void UpdateOffScreenRegion( Rect windowsControlMenuBounds )
		{
			// Because the checks run top, bottom, left, right, a menu in the bottom-right corner
			// (Bottom at screen height, Right at screen width) docks Bottom; fully inside the
			// screen gives null.
			DockSide = windowsControlMenuBounds.Top <= 0 ? Dock.Top
				: windowsControlMenuBounds.Bottom >= SystemParameters.PrimaryScreenHeight ? Dock.Bottom
				: windowsControlMenuBounds.Left <= 0 ? Dock.Left
				: windowsControlMenuBounds.Right >= SystemParameters.PrimaryScreenWidth ? Dock.Right
				: (Dock?)null;
			Origin = windowsControlMenuBounds.Center();
			// Evaluated only when this method runs, so a later change to IsMouseControlEnabled
			// takes effect on the next call.
			IsOffScreenRegionEnabled = DockSide.HasValue && _stateMachine.IsMouseControlEnabled;
		}

		internal WindowsControlSettings GetWindowsControlSettings()
		{
			return _server.GetEffectiveWindowsControlSettings();
		}

		/// <summary>
		/// Writes the settings for the named user; the overload below targets the current user
		/// instead.
		/// </summary>
		internal void UpdateSettings( string userName, WindowsControlSettings settings )
		{
			_server.UpdateUserWindowsControlSettings( userName, settings );
		}

		internal void UpdateSettings( WindowsControlSettings settings )
		{
			_server.UpdateCurrentUserWindowsControlSettings( settings );
		}

		#endregion Non-bindable Methods

		#region Non-public methods

		private void OnCurrentInteractionMethodChanged( object sender, EventArgs e )
		{
			// Raises the same notification as the CurrentClickMethodChanged handler, because the
			// getter also depends on the interaction method.
			OnPropertyChanged( "SelectedClickMethodCommand" );
			_methodCommands.NotifySelectedCommandChanged();
		}

		private void OnCurrentInteractionModeChanged( object sender, EventArgs e )
		{
			// Every mode other than Normal counts as paused, not only Pause.
			IsEyeTrackingPaused = StateMachine.CurrentInteractionMode != InteractionMode.Normal;
		}
		private void OnCurrentCultureChanged( object sender, CurrentCultureChangedEventArgs eventArgs )
		{
			// OfType skips any item that is not a SelectableCommandGroup, so only the two groups
			// refresh their culture-dependent text.
			MenuItems.OfType<SelectableCommandGroup>()
				.ForEach( group => group.NotifyCurrentCultureChanged() );
		}

		#endregion Non-public methods

		#region Non-bindable Methods

		/// <summary>
		/// Gaze points move the menu only while the menu move operation runs and input comes from
		/// the eye tracker; during any other operation the points are ignored.
		/// </summary>
		public void Coordinate( object sender, CoordinateEventArgs e )
		{
			switch ( _stateMachine.OngoingOperation )
			{
				case WindowsControlOperations.MovingTheWindowsControlMenu:
					if ( _stateMachine.CurrentInteractionMethod == InteractionMethod.ByEyeTracker )
						MenuCenterPoint = e.CoordinateItem.Point;
					break;
			}
		}

		#endregion Non-bindable Methods

		#region Non-bindable Properties

		public RoutedCommand SelectedClickButtonCommand
		{
			get
			{
				// Any button other than Left or Right, such as Middle, is shown as the left-button
				// command.
				switch ( StateMachine.CurrentClickButton )
				{
					case MouseButton.Left: return WindowsControlCommands.LeftMouseButton;
					case MouseButton.Right: return WindowsControlCommands.RightMouseButton;
					default: return WindowsControlCommands.LeftMouseButton;
				}
			}

			internal set
			{
				// Zoom toggles the magnifier instead of changing the button; any unrecognised
				// command changes nothing, but PropertyChanged is still raised.
				if ( value == WindowsControlCommands.LeftMouseButton ) StateMachine.CurrentClickButton = MouseButton.Left;
				else if ( value == WindowsControlCommands.RightMouseButton ) StateMachine.CurrentClickButton = MouseButton.Right;
				else if ( value == WindowsControlCommands.Zoom ) StateMachine.IsMagnifierEnabled = !StateMachine.IsMagnifierEnabled;

				OnPropertyChanged( "SelectedClickButtonCommand" );
			}
		}


		public RoutedCommand SelectedClickMethodCommand
		{
			get
			{
				// When input does not come from the eye tracker, Disabled is shown whatever the
				// stored click method is.
				if ( StateMachine.CurrentInteractionMethod != InteractionMethod.ByEyeTracker ) return WindowsControlCommands.Disabled;

				switch ( StateMachine.CurrentClickMethod )
				{
					// Move-only maps to ClickMethod.None, and the setter maps it back the same
					// way, so the selection round-trips.
					case ClickMethod.None: return WindowsControlCommands.MoveOnly;
					case ClickMethod.Single: return WindowsControlCommands.SingleClick;
					case ClickMethod.Double: return WindowsControlCommands.DoubleClick;
					case ClickMethod.Drag: return WindowsControlCommands.DragClick;
					case ClickMethod.Disabled: return WindowsControlCommands.Disabled;
					default: return WindowsControlCommands.Disabled;
				}
			}

			internal set
			{
				// Raises no notification itself; the CurrentClickMethodChanged handlers from the
				// constructor refresh the bindings when the state machine raises that event.
				// Unrecognised commands are ignored.
				if ( value == WindowsControlCommands.Disabled ) StateMachine.CurrentClickMethod = ClickMethod.Disabled;
				else if ( value == WindowsControlCommands.MoveOnly ) StateMachine.CurrentClickMethod = ClickMethod.None;
				else if ( value == WindowsControlCommands.SingleClick ) StateMachine.CurrentClickMethod = ClickMethod.Single;
				else if ( value == WindowsControlCommands.DoubleClick ) StateMachine.CurrentClickMethod = ClickMethod.Double;
				else if ( value == WindowsControlCommands.DragClick ) StateMachine.CurrentClickMethod = ClickMethod.Drag;
			}
		}

		#endregion Non-bindable Properties

		internal void InvokeControlbarFocused()
		{
			// Checking for null first avoids an exception when nothing has subscribed.
			if ( ControlbarFocused != null )
				ControlbarFocused();
		}
	}
}
