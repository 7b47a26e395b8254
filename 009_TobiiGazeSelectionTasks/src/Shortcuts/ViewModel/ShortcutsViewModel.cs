/*
 * View model for the shortcuts panel. The constructor sets the grid defaults, then subscribes to
 * provider changes, mouse-override changes and culture changes, and loads the shortcuts. Each
 * provider change re-reads all enabled shortcuts into two lists: the non-static grid, capped at
 * Rows times MaxColumns, and the static row, capped at MaxColumns. ExecuteShortcut raises Close
 * for non-sticky shortcuts before executing them. Dispose detaches the three handlers.
 */
namespace Tobii.GazeSelection.Tasks.Shortcuts.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.Tasks.Shortcuts.Model;
    
    using ZalreRia.SharedComponents.Extensions;
    using ZalreRia.SharedComponents.Logging;
    using ZalreRia.SharedComponents.Shortcuts;
    using ZalreRia.SharedComponents.Shortcuts.Initializer;
    using ZalreRia.SharedComponents.Shortcuts.Initializer.Layouts;
    using ZalreRia.SharedComponents.Shortcuts.ProviderService;
    using ZalreRia.SharedComponents.Shortcuts.Utilities.Extensions;
    using ZalreRia.SharedComponents.Utilities.Mouse;

    using ZalreRia.SharedComponents.Localization;
    using ZalreRia.EyeAssist.Client.Applet;

    public class ShortcutsViewModel : ViewModelBase, IDisposable
    {
        private const double DefaultColumnWidth = 0.116;

        /// <summary>
        /// This is used as the EmptyPanelColumns value, which this class only stores and notifies.
        /// </summary>
        private const int DefaultAmountOfColumnsForEmptyPanel = 2;

        private const int DefaultAmountOfRow = 7;

        private const int DefaultAmountOfMaxColumns = 5;
        private readonly ILocalizedResources _localizedResources;

        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;

        private readonly ShortcutsInteractionManager _shortcutsComponent;

        private int _rows;

        private int _maxColumns;

        private double _columnWidth;

        private int _emptyPanelColumns;

        private bool _isMouseOverrideActive;

        private IEnumerable<IShortcut> _shortcuts;
        
        private IEnumerable<IShortcut> _staticShortcuts;

        private IDisplayAreaProvider _displayAreaProvider;

        public ShortcutsViewModel(ShortcutsInteractionManager shortcutsComponent, ILowLevelHooksWrapper lowLevelHooksWrapper, IDisplayAreaProvider displayAreaProvider, ILocalizedResources localizedResources)
        {
            _shortcutsComponent = shortcutsComponent;
            _lowLevelHooksWrapper = lowLevelHooksWrapper;
            _displayAreaProvider = displayAreaProvider;
            _localizedResources = localizedResources;
            // The defaults must be set before UpdateShortcuts. With Rows and MaxColumns still
            // zero, Take(0) would produce empty lists until the next provider change.
            ColumnWidth = DefaultColumnWidth;
            Rows = DefaultAmountOfRow;
            EmptyPanelColumns = DefaultAmountOfColumnsForEmptyPanel;
            MaxColumns = DefaultAmountOfMaxColumns;

            _shortcutsComponent.ShortcutsProviderService.Changed += ShortcutsProviderServiceOnChanged;

            _lowLevelHooksWrapper.MouseOverrideActiveChanged += OnMouseOverrideActiveChanged;

            _localizedResources.CultureChanged += OnCultureChanged;

            // Loads the initial lists here; later updates come only from the provider's Changed
            // event.
            UpdateShortcuts();
        }

        public event EventHandler Close;

        public IDisplayAreaProvider DisplayAreaProvider
        {
            get
            {
                return _displayAreaProvider;
            }

            set
            {
                _displayAreaProvider = value;
                NotifyPropertyChanged(() => DisplayAreaProvider);
            }
        }

        public int Rows
        {
            get
            {
                return _rows;
            }

            set
            {
                _rows = value;
                NotifyPropertyChanged(() => Rows);
            }
        }

        public int MaxColumns
        {
            get
            {
                return _maxColumns;
            }

            set
            {
                _maxColumns = value;
                NotifyPropertyChanged(() => MaxColumns);
            }
        }

        public int EmptyPanelColumns
        {
            get
            {
                return _emptyPanelColumns;
            }

            set
            {
                _emptyPanelColumns = value;
                NotifyPropertyChanged(() => EmptyPanelColumns);
            }
        }

        public double ColumnWidth
        {
            get
            {
                return _columnWidth;
            }

            set
            {
                _columnWidth = value;
                NotifyPropertyChanged(() => ColumnWidth);
            }
        }

        public bool IsMouseOverrideActive
        {
            get
            {
                return _isMouseOverrideActive;
            }

            private set
            {
                // Only a real change raises a notification, so repeated mouse events with the same
                // state stay silent.
                if (_isMouseOverrideActive != value)
                {
                    _isMouseOverrideActive = value;
                    NotifyPropertyChanged(() => IsMouseOverrideActive);
                }
            }
        }

        public IEnumerable<IShortcut> Shortcuts
        {
            get
            {
                return _shortcuts;
            }

            set 
            {
                _shortcuts = value;
                NotifyPropertyChanged(() => Shortcuts);
            }
        }

        public IEnumerable<IShortcut> StaticShortcuts 
        {
            get 
            {
                return _staticShortcuts;
            }

            set 
            {
                _staticShortcuts = value;
                NotifyPropertyChanged(() => StaticShortcuts);
            }
        }

        public string Title
        {
            get
            {
                // The translation is read on every get, so the notification in OnCultureChanged is
                // enough to refresh the header.
                return _localizedResources.GetTranslation("Shortcuts.Header");
            }
        }

        public void ExecuteShortcut(IShortcut shortcut)
        {
            // Sticky shortcuts keep the panel open. All others raise Close before the shortcut
            // executes.
            if (!shortcut.IsSticky) { this.Close.Raise(this); }
            _shortcutsComponent.Execute(shortcut);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches from the provider service, the hooks and the localized resources so they stop calling into a disposed
        /// view model.
        /// </summary>
        private void Dispose(bool disposeManaged)
        {
            // Only event unsubscription happens here, so nothing is done when disposeManaged is
            // false.
            if (disposeManaged)
            {
                if (_shortcutsComponent != null)
                {
                    _shortcutsComponent.ShortcutsProviderService.Changed -= ShortcutsProviderServiceOnChanged;
                }

                if (_lowLevelHooksWrapper != null)
                {
                    _lowLevelHooksWrapper.MouseOverrideActiveChanged -= OnMouseOverrideActiveChanged;
                }

                if (_localizedResources != null)
                {
                    _localizedResources.CultureChanged -= OnCultureChanged;
                }
            }
        }

        private void UpdateShortcuts()
        {
            // With the defaults the grid holds at most 7 * 5 = 35 shortcuts and the static row at
            // most 5. ToList captures each result so that bindings do not re-query the provider.
            Shortcuts = _shortcutsComponent.ShortcutsProviderService.GetAllShortcuts(shortcut => shortcut.IsEnabled && !shortcut.IsStatic)
                .Take(Rows * MaxColumns).ToList();
            StaticShortcuts = _shortcutsComponent.ShortcutsProviderService.GetAllShortcuts(shortcut => shortcut.IsEnabled && shortcut.IsStatic)
                .Take(MaxColumns).ToList();
        }

        /// <summary>
        /// Any change rebuilds both lists whole, whatever the change arguments say.
        /// </summary>
        private void ShortcutsProviderServiceOnChanged(object sender, ShortcutsChangedEventArgs<IShortcut> shortcutsChangedEventArgs)
        {
            UpdateShortcuts();
        }

        private void OnMouseOverrideActiveChanged(object sender, MouseMovementEventArgs e)
        {
            // The override state follows the mouse movement flag of each event.
            IsMouseOverrideActive = e.IsMoving;
        }

        private void OnCultureChanged(object sender, EventArgs args)
        {
            // Only the Title notification is raised; the shortcut lists are not reloaded on a
            // culture change.
            NotifyPropertyChanged(() => Title);
        }
    }
}
