/*
 * Hosts the calibration-result plot and keeps its selection list box and its view model in step in
 * both directions. When the DataContext becomes a CalibResultViewModel, the control subscribes to
 * its SelectionChanged event and pushes the current canvas size into ViewSize, and later size
 * changes push it again. User selections in the templated list box go to NotifySelectionChanged.
 * Selections made by the view model are copied back into the list box while
 * _suppressSelectionEvents is set, so the copy does not loop back.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tobii.QuavaRia.Client;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Controls
{
    public partial class CalibResultPlot : UserControl
    {
        public CalibResultPlot()
        {
            InitializeComponent();

            Loaded += OnControlLoaded;
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                // A one-eyed result is titled through UnknownEye, which SetPlotTitleFor maps to
                // the one-eyed resource; otherwise the title follows PresentedEyes.
                ViewModel.SetPlotTitleFor(ViewModel.IsOneEyed ? Eye.UnknownEye : ViewModel.PresentedEyes);
            }
        }

        private CalibResultViewModel ViewModel => DataContext as CalibResultViewModel;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                // Unsubscribing from the old view model stops a replaced model from still
                // rewriting this list box's selection.
                if (e.OldValue is CalibResultViewModel v1)
                {
                    v1.SelectionChanged -= ViewModel_SelectionChanged;
                }

                if (e.NewValue is CalibResultViewModel v2)
                {
                    v2.SelectionChanged += ViewModel_SelectionChanged;
                    NotifyViewResized();
                }
            }
        }

        // this field is used to prevent ListBox.SelectionChanged event handler to call ViewModel 
        // method NotifySelectionChanged because the ListBox selection was set by the 
        // CalibResultViewModel.
        private bool _suppressSelectionEvents;

        private void ListBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (_suppressSelectionEvents)
            {
                return;
            }

            // Get the selection list box from the the ListBox template
            var lb = _plot.Template.FindName("_selectionListBox", _plot) as ListBox;
            if (lb != null)
            {
                // Transfer the ListBox selection to the view model.
                var selectedViewPoints = lb.SelectedItems;
                // ReSharper disable once PossibleNullReferenceException
                ViewModel.NotifySelectionChanged(selectedViewPoints);
            }
        }

        private void ViewModel_SelectionChanged(object sender, CalibResultSelectionEventArgs e)
        {
            // The previous flag value is restored rather than reset to false, so a nested call
            // cannot end suppression while an outer update is still running.
            var tmp = _suppressSelectionEvents;
            try
            {
                _suppressSelectionEvents = true;

                // Get the selection list box from the the ListBox template
                if (_plot.Template.FindName("_selectionListBox", _plot) is ListBox lb)
                {
                    // Update the selection with the points from the View Model.
                    lb.SelectedItems.Clear();
                    // Clearing and re-adding items raise ListBox.SelectionChanged; with the flag
                    // set, those events return at once instead of calling SetSelection again.
                    foreach (var p in ViewModel.SelectedViewPoints)
                    {
                        lb.SelectedItems.Add(p);
                    }
                }
            }
            finally
            {
                _suppressSelectionEvents = tmp;
            }
        }

        private void NotifyViewResized()
        {
            var canvas = (Canvas)_plot.Template.FindName("_dataCanvas", _plot);

            if (ViewModel != null && canvas != null)
            {
                // Before layout the canvas measures 0 by 0; skipping that keeps ViewSize at its
                // last value instead of collapsing every point onto the origin.
                if (canvas.ActualWidth > 0 && canvas.ActualHeight > 0)
                {
                    ViewModel.ViewSize = new Size(canvas.ActualWidth, canvas.ActualHeight);
                }
            }
        }

        private void ListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            NotifyViewResized();
        }
    }
}
