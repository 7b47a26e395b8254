/*
 * WPF user control that shows one shortcut and reports when it is activated. Its look and state
 * are dependency properties, so XAML can bind and style them. When ActivatedCommand runs, it
 * raises Activated with the shortcut set at that moment.
 */
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Tasks.Shortcuts.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Shortcuts;
using ZalreRia.SharedComponents.Shortcuts.Utilities.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.Shortcuts.View
{
    /// <summary>
    /// Interaction logic for ShortcutButton.xaml
    /// </summary>
    public partial class ShortcutButton : UserControl
    {
        #region Constructors
        public ShortcutButton()
        {
            InitializeComponent();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Raised by ActivatedCommand with the Shortcut value read when the command executes, not
        /// when the command was created.
        /// </summary>
        public event EventHandler<ShortcutActivatedEventArgs> Activated;

        /// <summary>
        /// Each registered name matches its CLR property name, because XAML sets and binds by that
        /// name. Shortcut and both brushes default to null until something sets them.
        /// </summary>
        internal static readonly DependencyProperty ShortcutProperty =
               DependencyProperty.Register(
                       "Shortcut",
                       typeof(IShortcut),
                       typeof(ShortcutButton),
                       new FrameworkPropertyMetadata(null));

        internal static readonly DependencyProperty ShortcutBackgroundProperty =
              DependencyProperty.Register(
                      "ShortcutBackground",
                      typeof(Brush),
                      typeof(ShortcutButton),
                      new FrameworkPropertyMetadata(null));

        internal static readonly DependencyProperty ShortcutForegroundProperty =
            DependencyProperty.Register(
                 "ShortcutForeground",
                 typeof(Brush),
                 typeof(ShortcutButton),
                 new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The default is written 1.0 because the metadata value must be a double; an int literal
        /// would not match the registered type.
        /// </summary>
        internal static readonly DependencyProperty ShortcutBackgroundOpacityProperty =
          DependencyProperty.Register(
                  "ShortcutBackgroundOpacity",
                  typeof(double),
                  typeof(ShortcutButton),
                  new FrameworkPropertyMetadata(1.0));

        /// <summary>
        /// Both flags default to false, and nothing in this class reads them.
        /// </summary>
        internal static readonly DependencyProperty GazeEnabledProperty =
            DependencyProperty.Register(
                    "GazeEnabled",
                    typeof(bool),
                    typeof(ShortcutButton),
                    new FrameworkPropertyMetadata(false));

        internal static readonly DependencyProperty IsMouseOverrideActiveProperty =
        DependencyProperty.Register(
                "IsMouseOverrideActive",
                typeof(bool),
                typeof(ShortcutButton),
                new FrameworkPropertyMetadata(false));
        #endregion

        #region Properties
        /// <summary>
        /// The wrappers go through GetValue and SetValue only, so they see values from bindings,
        /// styles and animations. XAML bypasses these wrappers, so any extra logic placed here
        /// would be skipped.
        /// </summary>
        public IShortcut Shortcut
        {
            get
            {
                return (IShortcut)GetValue(ShortcutProperty);
            }
            set
            {
                SetValue(ShortcutProperty, value);
            }
        }

        public Brush ShortcutBackground
        {
            get
            {
                return (Brush)GetValue(ShortcutBackgroundProperty);
            }
            set
            {
                SetValue(ShortcutBackgroundProperty, value);
            }
        }

        public Brush ShortcutForeground
        {
            get
            {
                return (Brush)GetValue(ShortcutForegroundProperty);
            }
            set
            {
                SetValue(ShortcutForegroundProperty, value);
            }
        }

        public double ShortcutBackgroundOpacity
        {
            get
            {
                return (double)GetValue(ShortcutBackgroundOpacityProperty);
            }
            set
            {
                SetValue(ShortcutBackgroundOpacityProperty, value);
            }
        }

        public bool GazeEnabled
        {
            get
            {
                return (bool)GetValue(GazeEnabledProperty);
            }
            set
            {
                SetValue(GazeEnabledProperty, value);
            }
        }

        public bool IsMouseOverrideActive
        {
            get
            {
                return (bool)GetValue(IsMouseOverrideActiveProperty);
            }
            set
            {
                SetValue(IsMouseOverrideActiveProperty, value);
            }
        }

        /// <summary>
        /// Created on the first read of ActivatedCommand and reused after that, so every binding
        /// gets the same instance.
        /// </summary>
        private ICommand _activatedCommand = null;

        public ICommand ActivatedCommand
        {
            get
            {
                if (_activatedCommand == null)
                {
                    _activatedCommand =
                        new DelegateCommand<object, object>(
                                (object o) =>
                                {
                                    // The event args wrap the current Shortcut, which is null if
                                    // none was set.
                                    this.Activated.Raise(this, new ShortcutActivatedEventArgs(this.Shortcut));
                                },
                                (object o) =>
                                {
                                    // The command is always executable, so a button bound to it is
                                    // never disabled by the command.
                                    return true;
                                });
                }
                return _activatedCommand;
            }
        }
        #endregion
    }
}
