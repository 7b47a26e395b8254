using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Tobii.EyeTracking.Common;

namespace Tobii.EyeTracking.Presentation.Wpf.Controls
{
    /// <summary>
    /// Eye tracker system browsing control
    /// 
    /// @ingroup EyeTrackingWPF_Utils
    /// </summary>
    [TemplatePart(Name = "PART_ItemsControl", Type = typeof(ListBox))]
    public class DranemexBrowserControl : Control, INotifyPropertyChanged
    {
        private DranemexBrowserControlViewModel _viewModel;
        /// <summary>
        /// Mirrors the view model's current item and changes only through OnCurrentItemChanged.
        /// </summary>
        private IDranemexInfo _selectedItem;
        /// <summary>
        /// Kept here so that a host name set before any data provider exists, or before the
        /// provider is replaced, is passed to each new view model.
        /// </summary>
        private string _autoSelectionHostName;
        private ListBox _partItemsControl;

        static DranemexBrowserControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DranemexBrowserControl), new FrameworkPropertyMetadata(typeof(DranemexBrowserControl)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DranemexBrowserControl"/> class.
        /// </summary>
        public DranemexBrowserControl()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DranemexBrowserControl"/> class.
        /// Uses the specified data provider for browsing.
        /// </summary>
        /// <param name="browser">The browser.</param>
        /// <seealso cref="SetDataProvider"/>
        public DranemexBrowserControl(IDranemexBrowser browser)
        {
            SetDataProvider(browser);
        }

        /// <summary>
        /// Sets the data provider to use for browsing.
        /// </summary>
        /// <param name="browser">The browser.</param>
        public void SetDataProvider(IDranemexBrowser browser)
        {
            // The old view model is detached first, so events from the previous browser no longer
            // reach this control.
            if (_viewModel != null)
            {
                _viewModel.Unsubscribe();
                _viewModel.Items.CurrentChanged -= OnCurrentItemChanged;
            }

            // A null browser clears DataContext and turns StartBrowsing and StopBrowsing into
            // no-ops.
            _viewModel = (browser != null ? new DranemexBrowserControlViewModel(browser) : null);

            if (_viewModel != null)
            {
                _viewModel.Subscribe();
                _viewModel.Items.CurrentChanged += OnCurrentItemChanged;
                // The host name only affects services that are added or updated after this point.
                _viewModel.AutoSelectionHostName = _autoSelectionHostName;
            }

            DataContext = _viewModel;
        }

        /// @copydoc FrameworkElement::OnApplyTemplate()
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // OnApplyTemplate can run more than once. The handler moves from the previous list box
            // to the new one, so only the current template part scrolls.
            var listbox = _partItemsControl;
            _partItemsControl = GetTemplateChild("PART_ItemsControl") as ListBox;
            if (listbox != _partItemsControl)
            {
                if (listbox != null)
                    listbox.SelectionChanged -= OnSelectionChanged;
                if (_partItemsControl != null)
                    _partItemsControl.SelectionChanged += OnSelectionChanged;
            }
        }

        /// <summary>
        /// Starts browsing for services.
        /// </summary>
        public void StartBrowsing()
        {
            if (_viewModel == null)
                return;
            _viewModel.Start();
        }

        /// <summary>
        /// Stops browsing for services.
        /// </summary>
        public void StopBrowsing()
        {
            if (_viewModel == null)
                return;
            _viewModel.Stop();
        }

        /// <summary>
        /// Gets the currently selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public IDranemexInfo SelectedItem
        {
            get { return _selectedItem; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            private set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Gets / sets the hostname which to auto select.
        /// </summary>
        /// <value>The hostname of the service to be automatically selected.</value>
        public string AutoSelectionHostName
        {
            get
            {
                if (_viewModel == null)
                    return _autoSelectionHostName;
                return _viewModel.AutoSelectionHostName;
            }
            set
            {
                _autoSelectionHostName = value;
                if (_viewModel == null)
                    return;
                _viewModel.AutoSelectionHostName = value;
            }
        }

        /// @copydoc INotifyPropertyChanged::PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property has changed value.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnCurrentItemChanged(object sender, System.EventArgs e)
        {
            var selectedItem = _viewModel.Items.CurrentItem as IDranemexInfo;
            SelectedItem = selectedItem;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // _partItemsControl is non-null here, since this handler is attached only to it. The
            // view scrolls to the current item, not to the clicked row.
            if (SelectedItem != null)
                _partItemsControl.ScrollIntoView(SelectedItem);
        }
    }
}
