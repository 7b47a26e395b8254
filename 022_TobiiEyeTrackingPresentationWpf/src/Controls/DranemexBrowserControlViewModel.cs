using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Tobii.EyeTracking.Common;

namespace Tobii.EyeTracking.Presentation.Wpf.Controls
{
    /// <summary>
    /// Eye tracker system browser control viewmodel
    /// 
    /// @ingroup EyeTrackingWPF_Utils
    /// </summary>
    public class DranemexBrowserControlViewModel : INotifyPropertyChanged
    {
        private readonly IDranemexBrowser _browser;
        private readonly ObservableCollection<IDranemexInfo> _items;
        private readonly ICollectionView _itemsView;
        private readonly List<CommandBinding> _bindings;
        private readonly RoutedUICommand _startBrowsingCommand;
        private readonly RoutedUICommand _stopBrowsingCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="DranemexBrowserControlViewModel"/> class.
        /// </summary>
        /// <param name="browser">The browser.</param>
        public DranemexBrowserControlViewModel(IDranemexBrowser browser)
        {
            if (browser == null)
                throw new System.ArgumentNullException("browser");

            _items = new ObservableCollection<IDranemexInfo>();
            // Items is a view over _items, so the control's selection follows the view's current
            // item rather than the list order.
            _itemsView = new CollectionViewSource { Source = _items }.View;
            // Each instance creates its own commands with this type as owner. They take effect
            // only after a host adds CommandBindings to an element on the command's route.
            _startBrowsingCommand = new RoutedUICommand("Start browsing", "StartBrowsingCommand", GetType());
            _stopBrowsingCommand = new RoutedUICommand("Stop browsing", "StopBrowsingCommand", GetType());
            _bindings = new List<CommandBinding>
            {
                new CommandBinding(StartBrowsingCommand, OnStartBrowsing, OnStartBrowsingCanExecute),
                new CommandBinding(StopBrowsingCommand, OnStopBrowsing)
            };

            _browser = browser;
        }

        /// <summary>
        /// Subscribes to <see cref="IDranemexBrowser"/> events.
        /// </summary>
        public void Subscribe()
        {
            if (_browser == null)
                return;
            // Calls must be paired with Unsubscribe. Subscribing twice attaches each handler
            // twice, and every discovered service would then be added twice.
            _browser.ServiceAdded += OnSourceAdded;
            _browser.ServiceUpdated += OnSourceUpdated;
            _browser.ServiceRemoved += OnSourceRemoved;
        }

        /// <summary>
        /// Unsubscribes from <see cref="IDranemexBrowser"/> events.
        /// </summary>
        public void Unsubscribe()
        {
            if (_browser == null)
                return;
            _browser.ServiceAdded -= OnSourceAdded;
            _browser.ServiceUpdated -= OnSourceUpdated;
            _browser.ServiceRemoved -= OnSourceRemoved;
        }

        /// <summary>
        /// Starts browsing for services.
        /// </summary>
        public void Start()
        {
            // Start and Stop do nothing while the browser reports browsing as unavailable.
            if (_browser == null || !IsBrowsingAvailable)
                return;
            _browser.Start();
        }

        /// <summary>
        /// Stops browsing for services.
        /// </summary>
        public void Stop()
        {
            if (_browser == null || !IsBrowsingAvailable)
                return;

            _browser.Stop();
        }

        /// <summary>
        /// Gets the command bindings for this viewmodel.
        /// </summary>
        /// <value>The command bindings for this viewmodel.</value>
        public ReadOnlyCollection<CommandBinding> CommandBindings
        {
            // A read-only wrapper: callers cannot add or remove bindings, but they get the live
            // binding objects.
            get { return _bindings.AsReadOnly(); }
        }

        /// <summary>
        /// Gets start browsing command that users may bind UI events to.
        /// </summary>
        /// <value>The start browsing command.</value>
        public RoutedUICommand StartBrowsingCommand
        {
            get { return _startBrowsingCommand; }
        }

        /// <summary>
        /// Gets stop browsing command that users may bind UI events to.
        /// </summary>
        /// <value>The stop browsing command.</value>
        public RoutedUICommand StopBrowsingCommand
        {
            get { return _stopBrowsingCommand; }
        }

        /// <summary>
        /// Gets the available items.
        /// </summary>
        /// <value>The available items.</value>
        public ICollectionView Items
        {
            get { return _itemsView; }
        }

        /// <summary>
        /// Gets / sets the hostname which to auto select.
        /// </summary>
        /// <value>The hostname of the service to be automatically selected.</value>
        public string AutoSelectionHostName { get; set; }

        /// <summary>
        /// Gets / sets whether browsing is available.
        /// </summary>
        /// <value><c>true</c> if browsing is available;otherwise, <c>false</c>.</value>
        public bool IsBrowsingAvailable
        {
            get { return _browser.IsBrowsingAvailable; }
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

        /// <summary>
        /// Called by the browser when a service has been discovered / added.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DranemexBrowserEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSourceAdded(object sender, DranemexBrowserEventArgs e)
        {
            // Browser events may arrive on another thread, so the collection is changed on the
            // application's dispatcher thread. The event thread blocks until the change is done,
            // and Application.Current must exist.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _items.Add(e.Service);
                // The host name must match exactly: the comparison is ordinal and case-sensitive.
                // If several services match, the one seen last becomes current.
                if (!string.IsNullOrEmpty(AutoSelectionHostName))
                    if (e.Service.HostName == AutoSelectionHostName)
                    {
                        Items.MoveCurrentTo(e.Service);
                    }
            });
        }

        /// <summary>
        /// Called by the browser when a service has been updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DranemexBrowserEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSourceUpdated(object sender, DranemexBrowserEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Updates are matched by Pid. The old entry is removed and the new one appended,
                // so an updated service moves to the end of the list. Updates for an unknown Pid
                // are ignored and never added.
                var pid = e.Service.Pid;
                var service = _items.FirstOrDefault(entry => entry.Pid == pid);
                if (service != null)
                {
                    _items.Remove(service);
                    _items.Add(e.Service);
                    if (!string.IsNullOrEmpty(AutoSelectionHostName))
                        if (e.Service.HostName == AutoSelectionHostName)
                        {
                            Items.MoveCurrentTo(e.Service);
                        }
                }
            });
        }

        /// <summary>
        /// Called by the browser when a service has been lost.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DranemexBrowserEventArgs"/> instance containing the event data.</param>
        protected virtual void OnSourceRemoved(object sender, DranemexBrowserEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Removal matches on ServiceName, not Pid, and removes only the first match.
                var service = _items.FirstOrDefault(entry => entry.ServiceName == e.Service.ServiceName);
                if (service != null)
                    _items.Remove(service);
            });
        }

        private void OnStartBrowsing(object sender, ExecutedRoutedEventArgs e)
        {
            Start();
        }

        private void OnStartBrowsingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Start is enabled only while browsing is available. Stop has no CanExecute handler,
            // so it is always enabled.
            e.CanExecute = IsBrowsingAvailable;
        }

        private void OnStopBrowsing(object sender, ExecutedRoutedEventArgs e)
        {
            Stop();
        }
    }
}
