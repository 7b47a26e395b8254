/*
 * Sizes the keyboard-language and prediction-language panels of the settings view and tells the
 * view model how many items fit on one page. UpdateViewModelPaging runs on load and whenever the
 * current view model raises DisplayAreaChanged. It measures a throwaway styled copy of every
 * language name, takes the largest size, works out how many columns and rows of that size fit in
 * the panel, resizes the panel, and passes the page capacity and item width to the view model. All
 * sizing reads the panels' ActualWidth and ActualHeight, so it only means something after layout
 * has run. The same steps run once for each panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views
{
    public partial class KeyboardSettingsView
    {
        public KeyboardSettingsView()
        {
            InitializeComponent();
            // Keeps the DisplayAreaChanged subscription on whichever view model is current, so
            // paging is recomputed for that model.
            DataContextChanged += OnDataContextChanged;

            // Paging waits for Loaded because the panel sizes it divides are zero before the first
            // layout pass.
            Loaded += (sender, args) =>
            {
                UpdateViewModelPaging();
            };
        }

        /// <summary>
        /// Returns the largest natural size among the items. Each item is built as a throwaway Grid
        /// with the language-item styles: the label in row 0, the radio button in row 1 and the
        /// mark rectangle spanning both rows. The result never drops below a tenth of the panel's
        /// size. For an 800 x 300 panel the floor is 80 x 30, and a widest item of 120 x 25 gives
        /// 120 x 30. An empty list returns that floor.
        /// </summary>
        private static Size GetLargetItemSize(IEnumerable<string> allAvailableItems, FrameworkElement resourceSource, FrameworkElement containingPanel)
        {
            if (resourceSource == null)
            {
                throw new ArgumentNullException("resourceSource", "The source of resources may not be null");
            }
            if (containingPanel == null)
            {
                throw new ArgumentNullException("containingPanel", "The panel containing language items may not be null");
            }
            // FindResource searches the given element, its ancestors and the application
            // resources, and throws if a key is missing, so the window passed in decides which
            // styles apply.
            var gridLanguageItemStyle = resourceSource.FindResource("GridStyleLanguageItem") as Style;
            var buttonHeaderLanguageItemStyle = resourceSource.FindResource("RadioButtonHeaderLanguageItem") as Style;
            var rectangleMarkStyle = resourceSource.FindResource("RadioButtonMarkRect") as Style;
            var radioButtonStyle = resourceSource.FindResource("LanguageItemRadioButtonStyle") as Style;

            double maximumWidth = Math.Floor(containingPanel.ActualWidth / 10.0);
            double maximumHeight = Math.Floor(containingPanel.ActualHeight / 10.0); ;

            foreach (var item in allAvailableItems)
            {
                var container = new Grid
                {
                    Style = gridLanguageItemStyle
                };
                
                var label = new Label
                {
                    Style = buttonHeaderLanguageItemStyle,
                    Content = item
                };

                var radioButton = new RadioButton
                {
                    Style = radioButtonStyle
                };

                var mark = new Rectangle
                {
                    Style = rectangleMarkStyle
                };

                container.RowDefinitions.Add(new RowDefinition());
                container.RowDefinitions.Add(new RowDefinition());

                label.SetValue(Grid.RowProperty, 0);
                radioButton.SetValue(Grid.RowProperty, 1);
                mark.SetValue(Grid.RowSpanProperty, 2);
               
                container.Children.Add(label);
                container.Children.Add(radioButton);
                container.Children.Add(mark);

			    // Measuring against infinite space gives each item its unconstrained size.
			    // DesiredSize includes the Grid style's margin, which GetContainerHorizontalMargin
			    // later lets the caller remove.
			    container.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

                if (container.DesiredSize.Width > maximumWidth)
                {
                    maximumWidth = container.DesiredSize.Width;
                }
                if (container.DesiredSize.Height > maximumHeight)
                {
                    maximumHeight = container.DesiredSize.Height;
                }
            }

            return new Size(maximumWidth, maximumHeight);
        }

        /// <summary>
        /// Reads the left plus right margin that the language-item Grid style sets; style setters
        /// apply as soon as Style is assigned, so no layout pass is needed.
        /// </summary>
        private static double GetContainerHorizontalMargin(FrameworkElement resourceSource)
        {
            if (resourceSource == null)
            {
                throw new ArgumentNullException("resourceSource", "The source of resources may not be null");
            }
            var gridLanguageItemStyle = resourceSource.FindResource("GridStyleLanguageItem") as Style;
            var container = new Grid { Style = gridLanguageItemStyle };
            return container.Margin.Left + container.Margin.Right;
        }

        private static int GetMaximumNumberOfColumnsPerPage(Size itemSize, FrameworkElement containingPanel)
        {
            if (containingPanel == null)
            {
                throw new ArgumentNullException("containingPanel", "The panel containing language items may not be null");
            }
            
            // Counts whole columns using the item width rounded up, e.g. 800 / Ceiling(120.4) =
            // 800 / 121, which gives 6. Falls back to 1 when a single item is wider than the
            // panel.
            int maximumNumberOfColumnsPerPage = (int)Math.Floor(containingPanel.ActualWidth / Math.Ceiling(itemSize.Width));
            if (maximumNumberOfColumnsPerPage <= 0)
            {
                maximumNumberOfColumnsPerPage = 1;
            }
            return maximumNumberOfColumnsPerPage;
        }

        private static int GetMaximumNumberOfRowsPerPage(Size itemSize, FrameworkElement containingPanel)
        {
            if (containingPanel == null)
            {
                throw new ArgumentNullException("containingPanel", "The panel containing language items may not be null");
            }

            // Same rule vertically: whole rows of the rounded-up item height, at least one.
            int maximumNumberOfRowsPerPage = (int)Math.Floor(containingPanel.ActualHeight / Math.Ceiling(itemSize.Height));
            if (maximumNumberOfRowsPerPage <= 0)
            {
                maximumNumberOfRowsPerPage = 1;
            }
            return maximumNumberOfRowsPerPage;
        }

        private static void AdjustContainingPanelSize(int allItemsCount, Size itemSize, int maximumNumberOfColumnsPerPage, int maximumNumberOfRowsPerPage, int maximumNumberOfItemsOnEachPage, FrameworkElement containingPanel)
        {
            if (containingPanel == null)
            {
                throw new ArgumentNullException("containingPanel", "The panel containing language items may not be null");
            }
            
            // When every item fits on one page, only MaxWidth is narrowed, so the panel's height
            // can follow its content.
            if (allItemsCount <= maximumNumberOfItemsOnEachPage)
            {
                int adjustedMaximumNumberOfColumnsPerPage = maximumNumberOfColumnsPerPage;
                double actualNumberOfRows;
                // Each pass sets MaxWidth for the current column count, then drops one column. It
                // repeats while the smaller count times the row limit still holds every item and
                // exceeds the rows the previous count needed. With 10 items, 6 columns and 3 rows:
                // 6 needs 2 rows and 5 passes (15 >= 10, 5 > 2); 5 needs 2 rows and 4 passes (12
                // >= 10, 4 > 2); 4 needs 3 rows and 3 fails (9 < 10), so MaxWidth ends at 4
                // columns. With no items the loop runs down to one column.
                do
                {
                    actualNumberOfRows = Math.Ceiling((double) allItemsCount/(double) adjustedMaximumNumberOfColumnsPerPage);
                    containingPanel.MaxWidth = Math.Ceiling(itemSize.Width)*adjustedMaximumNumberOfColumnsPerPage;
                    adjustedMaximumNumberOfColumnsPerPage--;
                } while (adjustedMaximumNumberOfColumnsPerPage*maximumNumberOfRowsPerPage >= allItemsCount &&
                         adjustedMaximumNumberOfColumnsPerPage > actualNumberOfRows);
            }
            else
            {
                // With more items than one page holds, the panel is fixed to exactly one full page
                // of item cells.
                containingPanel.Height = maximumNumberOfRowsPerPage * Math.Ceiling(itemSize.Height);
                containingPanel.Width = maximumNumberOfColumnsPerPage * Math.Ceiling(itemSize.Width);
            }
        }

        /// <summary>
        /// Moves the DisplayAreaChanged handler from the old view model to the new one, so only the
        /// current model triggers repaging; data contexts of other types are ignored.
        /// </summary>
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var oldViewModel = args.OldValue as KeyboardSettingsViewModel;
            if (oldViewModel != null)
            {
                oldViewModel.DisplayAreaChanged -= KeyboardSettingsViewModelOnDisplayAreaChanged;
            }

            var newViewModel = args.NewValue as KeyboardSettingsViewModel;
            if (newViewModel != null)
            {
                newViewModel.DisplayAreaChanged += KeyboardSettingsViewModelOnDisplayAreaChanged;
            }
        }

        void KeyboardSettingsViewModelOnDisplayAreaChanged(object sender, Common.DisplayAreaHandling.DisplayAreaChangedEventArgs displayAreaChangedEventArgs)
        {
            UpdateViewModelPaging();
        }

        /// <summary>
        /// Runs the measuring pipeline for both language lists against the hosting window's
        /// resources. DataContext must be a KeyboardSettingsViewModel and the view must sit inside
        /// a Window. Otherwise the cast fails, or GetContainerHorizontalMargin throws
        /// ArgumentNullException.
        /// </summary>
        private void UpdateViewModelPaging()
        {
            var viewModel = (KeyboardSettingsViewModel)DataContext;
            var window = Window.GetWindow(this);

            // This margin is subtracted later, so the widths handed to the view model exclude the
            // container margin that DesiredSize includes.
            double containerHorizontalMargin = GetContainerHorizontalMargin(window);

            {
                var allKeyboardLanguageFriendlyNames = viewModel.AvailableKeyboardLanguages.Select(item => item.FriendlyName).ToArray();
                var largestKeyboardLanguageItemSize =
                    GetLargetItemSize(allKeyboardLanguageFriendlyNames, window, keyboardLanguagesDockPanel);
                int maximumNumberOfKeyboardLanguageColumnsPerPage =
                    GetMaximumNumberOfColumnsPerPage(largestKeyboardLanguageItemSize, keyboardLanguagesDockPanel);
                int maximumNumberOfKeyboardLanguageRowsPerPage =
                    GetMaximumNumberOfRowsPerPage(largestKeyboardLanguageItemSize, keyboardLanguagesDockPanel);
                // Page capacity is columns times rows, e.g. 6 x 3 = 18 items.
                int maximumNumberOfKeyboardItemsOnEachPage = maximumNumberOfKeyboardLanguageColumnsPerPage *
                                                     maximumNumberOfKeyboardLanguageRowsPerPage;
                // The panel is resized from the same page capacity that the view model then
                // receives.
                AdjustContainingPanelSize(allKeyboardLanguageFriendlyNames.Length, largestKeyboardLanguageItemSize,
                                          maximumNumberOfKeyboardLanguageColumnsPerPage,
                                          maximumNumberOfKeyboardLanguageRowsPerPage,
                                          maximumNumberOfKeyboardItemsOnEachPage, keyboardLanguagesDockPanel);

                viewModel.KeyboardLanguagePagingSetup(maximumNumberOfKeyboardItemsOnEachPage);

                // The keyboard item width is rounded up to a whole number, while the prediction
                // width below stays fractional.
                viewModel.KeyboardLanguageItemWidth = (int)Math.Ceiling(largestKeyboardLanguageItemSize.Width - containerHorizontalMargin);
            }

            {
                // Same steps for the prediction-language panel, measured on their own so each list
                // gets its own item size and page capacity.
                var allPredictionLanguageFriendlyNames = viewModel.AvailablePredictionLanguages.Select(item => item.FriendlyName).ToArray();
                var largestPredictionLanguageItemSize = GetLargetItemSize(allPredictionLanguageFriendlyNames, window,
                                                                         predictionLanguagesDockPanel);
                int maximumNumberOfPredictionLanguageColumnsPerPage = GetMaximumNumberOfColumnsPerPage(
                    largestPredictionLanguageItemSize, predictionLanguagesDockPanel);
                int maximumNumberOfPredictionLanguageRowsPerPage =
                    GetMaximumNumberOfRowsPerPage(largestPredictionLanguageItemSize, predictionLanguagesDockPanel);
                int maximumNumberOfPredictionItemsOnEachPage = maximumNumberOfPredictionLanguageColumnsPerPage*
                                                     maximumNumberOfPredictionLanguageRowsPerPage;
                AdjustContainingPanelSize(allPredictionLanguageFriendlyNames.Length, largestPredictionLanguageItemSize,
                                          maximumNumberOfPredictionLanguageColumnsPerPage,
                                          maximumNumberOfPredictionLanguageRowsPerPage,
                                          maximumNumberOfPredictionItemsOnEachPage, predictionLanguagesDockPanel);

                viewModel.PredictionLanguagePagingSetup(maximumNumberOfPredictionItemsOnEachPage);

                viewModel.PredictionLanguageItemWidth = largestPredictionLanguageItemSize.Width - containerHorizontalMargin;
            }
        }
    }
}
