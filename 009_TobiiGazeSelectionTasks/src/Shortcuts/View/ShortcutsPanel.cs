/*
 * Lays out two lists of shortcuts as buttons in a grid whose row count, column count and column
 * width come from the panel's own properties and, for fractional widths, from the display area
 * width. Changes to the lists or layout settings, and display-area change notifications, all
 * restart one short dispatcher timer, so a burst of changes leads to a single rebuild in Populate.
 * Populate clears the grid, sizes its rows and columns, sets the panel width, then places dynamic
 * shortcuts row by row in the upper rows and static shortcuts in a sub-grid on the last row. Each
 * button is wrapped in a padded grid and bound back to the panel's brush, opacity, gaze and
 * mouse-override properties, so styling changes reach existing buttons without a rebuild. Button
 * activations are re-raised as the panel's ShortcutActivated event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.FrameworkAbstraction;
using Tobii.GazeSelection.Tasks.Shortcuts.Model;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Shortcuts;
using ZalreRia.SharedComponents.Shortcuts.Utilities.Extensions;

namespace Tobii.GazeSelection.Tasks.Shortcuts.View
{
    public partial class ShortcutsPanel
    {
        /// <summary>
        /// Provider of the display width used when ColumnWidth is a fraction; it is also the source
        /// of the DisplayAreaChanged events that trigger a rebuild.
        /// </summary>
        private static readonly DependencyProperty DisplayAreaProviderProperty =
            DependencyProperty.Register("DisplayAreaProvider", typeof(IDisplayAreaProvider), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private static readonly DependencyProperty GazeEnabledProperty =
            DependencyProperty.Register("GazeEnabled", typeof(bool), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private static readonly DependencyProperty IsMouseOverrideActiveProperty =
            DependencyProperty.Register("IsMouseOverrideActive", typeof(bool), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Panel-level appearance values; these have no change callback, so setting them never
        /// triggers a rebuild.
        /// </summary>
        private static readonly DependencyProperty PanelBackgroundProperty =
            DependencyProperty.Register("PanelBackground", typeof(Brush), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private static readonly DependencyProperty PanelForegroundProperty =
            DependencyProperty.Register("PanelForeground", typeof(Brush), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private static readonly DependencyProperty PanelBackgroundOpacityProperty =
            DependencyProperty.Register("PanelBackgroundOpacity", typeof(double), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Dynamic shortcuts; HandleChanges only runs when a different list is assigned, so adding
        /// items to the same list instance does not trigger a rebuild.
        /// </summary>
        private static readonly DependencyProperty ShortcutsProperty =
            DependencyProperty.Register("Shortcuts", typeof(IList<IShortcut>), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleChanges));
        private static readonly DependencyProperty ShortcutBackgroundProperty =
            DependencyProperty.Register("ShortcutBackground", typeof(Brush), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private static readonly DependencyProperty ShortcutForegroundProperty =
            DependencyProperty.Register("ShortcutForeground", typeof(Brush), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private static readonly DependencyProperty ShortcutBackgroundOpacityProperty =
            DependencyProperty.Register("ShortcutBackgroundOpacity", typeof(double), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Static shortcuts; when this list has any items, the last grid row is reserved for them
        /// and the dynamic shortcuts get one row fewer.
        /// </summary>
        private static readonly DependencyProperty StaticShortcutsProperty =
            DependencyProperty.Register("StaticShortcuts", typeof(IList<IShortcut>), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleChanges));
        private static readonly DependencyProperty StaticShortcutBackgroundProperty =
            DependencyProperty.Register("StaticShortcutBackground", typeof(Brush), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private static readonly DependencyProperty StaticShortcutForegroundProperty =
            DependencyProperty.Register("StaticShortcutForeground", typeof(Brush), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        private static readonly DependencyProperty StaticShortcutBackgroundOpacityProperty =
            DependencyProperty.Register("StaticShortcutBackgroundOpacity", typeof(double), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Rows, MaxColumns, EmptyPanelColumns and ColumnWidth all share HandleChanges, so changing
        /// any of them schedules a full rebuild.
        /// </summary>
        private static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows", typeof(int), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleChanges));
        private static readonly DependencyProperty MaxColumnsProperty =
            DependencyProperty.Register("MaxColumns", typeof(int), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleChanges));
        private static readonly DependencyProperty EmptyPanelColumnsProperty =
            DependencyProperty.Register("EmptyPanelColumns", typeof(int), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleChanges));
        /// <summary>
        /// Values of 1 or less are read as a fraction of the display width, and larger values as an
        /// absolute width; see CalculateColumnWidth.
        /// </summary>
        private static readonly DependencyProperty ColumnWidthProperty =
            DependencyProperty.Register("ColumnWidth", typeof(double), typeof(ShortcutsPanel),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleChanges));

        /// <summary>
        /// Debounce window: every triggering change within this many milliseconds of the last one
        /// pushes the rebuild back again.
        /// </summary>
        private const int PopulateTimerGracePeriodInMilliseconds = 50;
        /// <summary>
        /// Shared by HandleChanges, DisplayChanged and Populate; a DispatcherTimer ticks on the
        /// dispatcher of the thread that created it, so Populate runs on the UI thread.
        /// </summary>
        private readonly DispatcherTimer _populateTimer;
        /// <summary>
        /// Holds the provider that was subscribed at Loaded, so Unloaded detaches from that same
        /// instance even if DisplayAreaProvider has changed since.
        /// </summary>
        private IDisplayAreaProvider _subscribedDisplayAreaProvider;

        public event EventHandler<ShortcutActivatedEventArgs> ShortcutActivated;
        public event EventHandler PanelReady;

        public ShortcutsPanel()
        {
            InitializeComponent();
            // Subscribes on Loaded, so a display change while the panel is in the visual tree
            // schedules a rebuild.
            Loaded += (sender, args) =>
                {
                    _subscribedDisplayAreaProvider = DisplayAreaProvider;
                    _subscribedDisplayAreaProvider.DisplayAreaChanged += OnDisplayAreaChanged;
                };
            // The null check makes a second Unloaded, or an Unloaded without a prior subscription,
            // do nothing.
            Unloaded += (sender, args) =>
                {
                    if (_subscribedDisplayAreaProvider != null)
                    {
                        _subscribedDisplayAreaProvider.DisplayAreaChanged -= OnDisplayAreaChanged;
                        _subscribedDisplayAreaProvider = null;
                    }
                };
            // The Tick handler only calls Populate, and Populate stops the timer first, so each
            // restart produces one rebuild.
            _populateTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(PopulateTimerGracePeriodInMilliseconds) };
            _populateTimer.Tick += (sender, args) => Populate();
        }

        public IDisplayAreaProvider DisplayAreaProvider
        {
            get { return (IDisplayAreaProvider)GetValue(DisplayAreaProviderProperty); }
            set { SetValue(DisplayAreaProviderProperty, value); }
        }

        public bool GazeEnabled
        {
            get { return (bool)GetValue(GazeEnabledProperty); }
            set { SetValue(GazeEnabledProperty, value); }
        }

        public bool IsMouseOverrideActive
        {
            get { return (bool)GetValue(IsMouseOverrideActiveProperty); }
            set { SetValue(IsMouseOverrideActiveProperty, value); }
        }

        public Brush PanelBackground
        {
            get { return (Brush)GetValue(PanelBackgroundProperty); }
            set { SetValue(PanelBackgroundProperty, value); }
        }
        public Brush PanelForeground
        {
            get { return (Brush)GetValue(PanelForegroundProperty); }
            set { SetValue(PanelForegroundProperty, value); }
        }

        public double PanelBackgroundOpacity
        {
            get { return (double)GetValue(PanelBackgroundOpacityProperty); }
            set { SetValue(PanelBackgroundOpacityProperty, value); }
        }

        public IList<IShortcut> Shortcuts
        {
            get { return (IList<IShortcut>)GetValue(ShortcutsProperty); }
            set { SetValue(ShortcutsProperty, value); }
        }

        public Brush ShortcutBackground
        {
            get { return (Brush)GetValue(ShortcutBackgroundProperty); }
            set { SetValue(ShortcutBackgroundProperty, value); }
        }
        public Brush ShortcutForeground
        {
            get { return (Brush)GetValue(ShortcutForegroundProperty); }
            set { SetValue(ShortcutForegroundProperty, value); }
        }
        public double ShortcutBackgroundOpacity
        {
            get { return (double)GetValue(ShortcutBackgroundOpacityProperty); }
            set { SetValue(ShortcutBackgroundOpacityProperty, value); }
        }

        public IList<IShortcut> StaticShortcuts
        {
            get { return (IList<IShortcut>)GetValue(StaticShortcutsProperty); }
            set { SetValue(StaticShortcutsProperty, value); }
        }
        public Brush StaticShortcutBackground
        {
            get { return (Brush)GetValue(StaticShortcutBackgroundProperty); }
            set { SetValue(StaticShortcutBackgroundProperty, value); }
        }
        public Brush StaticShortcutForeground
        {
            get { return (Brush)GetValue(StaticShortcutForegroundProperty); }
            set { SetValue(StaticShortcutForegroundProperty, value); }
        }
        public double StaticShortcutBackgroundOpacity
        {
            get { return (double)GetValue(StaticShortcutBackgroundOpacityProperty); }
            set { SetValue(StaticShortcutBackgroundOpacityProperty, value); }
        }

        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }
        public int MaxColumns
        {
            get { return (int)GetValue(MaxColumnsProperty); }
            set { SetValue(MaxColumnsProperty, value); }
        }
        public int EmptyPanelColumns
        {
            get { return (int)GetValue(EmptyPanelColumnsProperty); }
            set { SetValue(EmptyPanelColumnsProperty, value); }
        }
        public double ColumnWidth
        {
            get { return (double)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        /// <summary>
        /// This clears the gaze flag on buttons found directly in the container or up to two grid
        /// levels down, then turns off GazeEnabled for the panel.
        /// </summary>
        internal void DisableGaze()
        {
            // Buttons can sit at three depths: directly in the container, inside the padding grid
            // that wraps each dynamic button, or inside a padding grid within the static-row grid.
            foreach (var childObject in _shortcutsContainer.Children)
            {
                var shortcutButton = childObject as ShortcutButton;
                if (shortcutButton != null)
                {
                    WpfRegionProperties.SetHasGaze(shortcutButton, false);
                }

                // A Grid child is either a wrapper from CreateShortcutButtonElement or the
                // static-row container grid, so both are searched for buttons.
                var shortcutPanel = childObject as Grid;
                if (shortcutPanel != null)
                {
                    foreach (var shortcutPanelObject in shortcutPanel.Children)
                    {
                        shortcutButton = shortcutPanelObject as ShortcutButton;
                        if (shortcutButton != null)
                        {
                            WpfRegionProperties.SetHasGaze(shortcutButton, false);
                        }

                        // This inner level only holds wrapper grids inside the static row, whose
                        // buttons are the static shortcuts.
                        var innerPanel = shortcutPanelObject as Grid;
                        if (innerPanel != null)
                        {
                            foreach (var innerPanelObject in innerPanel.Children)
                            {
                                shortcutButton = innerPanelObject as ShortcutButton;
                                if (shortcutButton != null)
                                {
                                    WpfRegionProperties.SetHasGaze(shortcutButton, false);
                                }
                            }
                        }
                    }
                }
            }

            // The buttons' GazeEnabled is bound to this property, so clearing it here also reaches
            // them through the bindings.
            GazeEnabled = false;
        }

        /// <summary>
        /// Property-changed callback for the layout and list properties; restarting the timer
        /// instead of calling Populate lets several property sets in a row result in one rebuild.
        /// </summary>
        private static void HandleChanges(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var shortcutsPanel = dependencyObject as ShortcutsPanel;
            if (shortcutsPanel == null)
            {
                return;
            }

            shortcutsPanel._populateTimer.Stop();
            shortcutsPanel._populateTimer.Start();
        }

        /// <summary>
        /// Display-area changes go through the same debounce as property changes.
        /// </summary>
        private void OnDisplayAreaChanged(object sender, EventArgs eventArgs)
        {
            DisplayChanged();
        }

        private void DisplayChanged()
        {
            _populateTimer.Stop();
            _populateTimer.Start();
        }

        /// <summary>
        /// Stopping the timer first means that, after a tick, nothing rebuilds again until a new
        /// change restarts it.
        /// </summary>
        private void Populate()
        {
            _populateTimer.Stop();
            try
            {
                // The panel stays hidden while the grid is torn down and rebuilt, and it is shown
                // again at the end whether or not the rebuild succeeded.
                Visibility = Visibility.Hidden;
                _shortcutsContainer.Children.Clear();
                _shortcutsContainer.RowDefinitions.Clear();
                _shortcutsContainer.ColumnDefinitions.Clear();

                // Rows are created even when both lists are empty; with Rows at 0 the grid gets no
                // row definitions.
                for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
                {
                    _shortcutsContainer.RowDefinitions.Add(new RowDefinition());
                }

                int dynamicColumns = 0;
                int staticColumns = 0;
                // An empty list is handled the same as a null list.
                bool areThereAnyDynamicShortcuts = Shortcuts != null && Shortcuts.Any();
                bool areThereAnyStaticShortcuts = StaticShortcuts != null && StaticShortcuts.Any();

                if (areThereAnyDynamicShortcuts)
                {
                    // One row is held back for the static shortcuts when there are any. Example:
                    // Rows 3, ten dynamic and some static shortcuts gives ceil(10 / 2) = 5
                    // columns.
                    dynamicColumns = (int)Math.Ceiling((double)Shortcuts.Count / (Rows - (areThereAnyStaticShortcuts ? 1 : 0)));
                }
                if (areThereAnyStaticShortcuts)
                {
                    staticColumns = StaticShortcuts.Count;
                }

                // The wider of the dynamic and static needs, capped by MaxColumns. Example:
                // dynamic 5, static 4, MaxColumns 5 gives min(5, max(5, 4)) = 5.
                int columns = Math.Min(MaxColumns, Math.Max(dynamicColumns, staticColumns));
                // Zero when both lists are empty or MaxColumns is 0; EmptyPanelColumns then sets
                // the width of the empty panel.
                if (columns == 0)
                {
                    columns = EmptyPanelColumns;
                }

                // Can throw InvalidOperationException, which the catch below handles; in that case
                // no columns are added and the width is left unchanged.
                double columnWidth = CalculateColumnWidth();
                for (int columnIndex = 0; columnIndex < columns; columnIndex++)
                {
                    _shortcutsContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(columnWidth) });
                }

                // The panel width is set explicitly. Example: 5 columns of 192 units gives a width
                // of 960.
                Width = columns * columnWidth;

                // Dynamic shortcuts go first so that the static row grid can span the column count
                // already set above.
                PopulateShortcuts();
                PopulateStaticShortcuts();
            }
            catch (ArgumentException e)
            {
                // Both handlers log the error and show the no-shortcuts text, so a failed layout
                // still ends with a visible panel and a PanelReady event.
                Log.Error("Could not populate the shortcuts panel!", e);
                _noShortcutsText.Visibility = Visibility.Visible;
            }
            catch (InvalidOperationException e)
            {
                Log.Error("Could not populate the shortcuts panel!", e);
                _noShortcutsText.Visibility = Visibility.Visible;
            }

            // Raised after every Populate, on success and on failure, and before the panel becomes
            // visible again.
            PanelReady.Raise(this);
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Fills rows top to bottom and columns left to right, and stops once the rows reserved for
        /// dynamic shortcuts are full.
        /// </summary>
        private void PopulateShortcuts()
        {
            // The text is hidden first and shown again only when there are no dynamic shortcuts.
            _noShortcutsText.Visibility = Visibility.Hidden;

            if (Shortcuts == null || Shortcuts.Count == 0)
            {
                _noShortcutsText.Visibility = Visibility.Visible;
                return;
            }

            // Recomputed here with the same reserved-row rule that Populate uses, so both sides
            // agree on the layout.
            int dynamicRows = StaticShortcuts != null && StaticShortcuts.Any() ? Rows - 1 : Rows;
            // Example: Rows 3 with static shortcuts and 12 dynamic ones gives dynamicRows 2 and
            // min(5, ceil(12 / 2) = 6) = 5 columns when MaxColumns is 5.
            int dynamicColumns = Math.Min(MaxColumns, (int)Math.Ceiling((double)Shortcuts.Count / dynamicRows));

            int row = 0;
            int column = 0;

            foreach (var shortcut in Shortcuts)
            {
                // Shortcuts that do not fit are dropped; in the example above, items 11 and 12
                // reach row 2 and are never placed.
                if (row >= dynamicRows)
                {
                    return;
                }

                var shortcutUiElement = CreateShortcutButtonElement(shortcut);
                _shortcutsContainer.Children.Add(shortcutUiElement);
                Grid.SetRow(shortcutUiElement, row);
                Grid.SetColumn(shortcutUiElement, column++);

                // Wraps to the next row after the last column, so row 0 gets items 1–5 and row 1
                // gets items 6–10.
                if (column == dynamicColumns)
                {
                    column = 0;
                    row++;
                }
            }
        }

        /// <summary>
        /// Places static shortcuts in one nested grid on the last row, so their columns can be
        /// sized on their own, independent of the dynamic columns.
        /// </summary>
        private void PopulateStaticShortcuts()
        {
            if (StaticShortcuts == null || !StaticShortcuts.Any())
            {
                return;
            }

            var containerGrid = new Grid();
            // Equal star columns, one per static shortcut, capped at MaxColumns; for example, 3
            // static shortcuts in a 5-column panel each get a third of the full width.
            for (int columnIndex = 0; columnIndex < Math.Min(StaticShortcuts.Count, MaxColumns); columnIndex++)
            {
                containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            // Spans every outer column, so the static row uses the full panel width whatever the
            // dynamic column count is.
            Grid.SetColumnSpan(containerGrid, _shortcutsContainer.ColumnDefinitions.Count);
            _shortcutsContainer.Children.Add(containerGrid);
            // Always the last row; this matches the one row left out of the dynamic layout.
            Grid.SetRow(containerGrid, Rows - 1);

            int column = 0;

            foreach (var shortcut in StaticShortcuts)
            {
                var shortcutUiElement = CreateShortcutButtonElement(shortcut);
                containerGrid.Children.Add(shortcutUiElement);
                Grid.SetColumn(shortcutUiElement, column++);

                // Shortcuts after the MaxColumns-th one are not placed, which matches the column
                // cap above.
                if (column == MaxColumns)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns a padding grid that holds the button, not the button itself; for a null shortcut
        /// it returns null and creates nothing.
        /// </summary>
        private UIElement CreateShortcutButtonElement(IShortcut shortcut)
        {
            if (shortcut == null)
            {
                return null;
            }

            // IsStatic picks the static or dynamic styling set for every value below.
            var shortcutButton = new ShortcutButton
                {
                    Shortcut = shortcut,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    ShortcutBackgroundOpacity = shortcut.IsStatic ? StaticShortcutBackgroundOpacity : ShortcutBackgroundOpacity
                };

            // The Source is the panel, so later changes to the panel's brushes and opacities flow
            // into existing buttons without a rebuild.
            var shortcutBackgroundBinding = new Binding
                {
                    Source = this,
                    Path =
                        shortcut.IsStatic ? new PropertyPath(StaticShortcutBackgroundProperty) : new PropertyPath(ShortcutBackgroundProperty)
                };
            var shortcutForegroundBinding = new Binding
                {
                    Source = this,
                    Path =
                        shortcut.IsStatic ? new PropertyPath(StaticShortcutForegroundProperty) : new PropertyPath(ShortcutForegroundProperty)
                };
            var shortcutOpacityBinding = new Binding
                {
                    Source = this,
                    Path =
                        shortcut.IsStatic
                            ? new PropertyPath(StaticShortcutBackgroundOpacityProperty)
                            : new PropertyPath(ShortcutBackgroundOpacityProperty)
                };
            var gazeEnabledBinding = new Binding { Source = this, Path = new PropertyPath(GazeEnabledProperty) };
            var isMouseOverrideActiveBinding = new Binding { Source = this, Path = new PropertyPath(IsMouseOverrideActiveProperty) };
            // SetBinding on ShortcutBackgroundOpacityProperty replaces the opacity value set in
            // the initializer with the bound panel value.
            shortcutButton.SetBinding(ShortcutButton.ShortcutBackgroundProperty, shortcutBackgroundBinding);
            shortcutButton.SetBinding(ShortcutButton.ShortcutForegroundProperty, shortcutForegroundBinding);
            shortcutButton.SetBinding(ShortcutButton.ShortcutBackgroundOpacityProperty, shortcutOpacityBinding);
            shortcutButton.SetBinding(ShortcutButton.GazeEnabledProperty, gazeEnabledBinding);
            shortcutButton.SetBinding(ShortcutButton.IsMouseOverrideActiveProperty, isMouseOverrideActiveBinding);
            // Every button's activation goes through the same handler, which re-raises it from the
            // panel.
            shortcutButton.Activated += Activated;

            // The star sizes 0.05 / 0.90 / 0.05 in both directions give the button 90% of its
            // cell, with a 5% margin on each side.
            var innerContainerGrid = new Grid();
            innerContainerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.05, GridUnitType.Star) });
            innerContainerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.90, GridUnitType.Star) });
            innerContainerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.05, GridUnitType.Star) });
            innerContainerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.05, GridUnitType.Star) });
            innerContainerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.90, GridUnitType.Star) });
            innerContainerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.05, GridUnitType.Star) });
            innerContainerGrid.Children.Add(shortcutButton);
            Grid.SetRow(shortcutButton, 1);
            Grid.SetColumn(shortcutButton, 1);

            return innerContainerGrid;
        }

        /// <summary>
        /// Forwards the button's event arguments unchanged, with the panel as the sender.
        /// </summary>
        private void Activated(object sender, ShortcutActivatedEventArgs eventArgs)
        {
            ShortcutActivated.Raise(this, eventArgs);
        }

        /// <summary>
        /// Converts ColumnWidth to an absolute width. A value of 1 or less is multiplied by the
        /// provider's DiuWidth, for example 0.1 × 1920 = 192, while a value such as 120 is returned
        /// unchanged.
        /// </summary>
        private double CalculateColumnWidth()
        {
            // A value of exactly 1 counts as a fraction, meaning one column the full display
            // width.
            var widthIsSetToClientCoordinates = ColumnWidth <= 1;
            if (widthIsSetToClientCoordinates && DisplayAreaProvider == null)
            {
                throw new InvalidOperationException("Cannot calculate the width of a column when DisplayAreaProvider is null.");
            }

            // Absolute widths need no provider, so a null DisplayAreaProvider is only an error for
            // fractional widths.
            if (!widthIsSetToClientCoordinates)
            {
                return ColumnWidth;
            }

            // Zero or negative ColumnWidth values also take this path and produce a width of zero
            // or less.
            return DisplayAreaProvider.DiuWidth * ColumnWidth;
        }
    }
}
