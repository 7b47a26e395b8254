/*
 * Holds one page of key view models and keeps their heights in step with the keyboard size
 * setting. The constructor that takes a settings store subscribes to size changes. Each change
 * sets the size calculator's relative maximum height from the new percentage and then reapplies
 * the page height and every key's height. UnregisterEventListeners removes that subscription and
 * needs the settings store given to that constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public class KeyboardPageViewModel : ViewModelBase
    {
        public KeyboardPageViewModel()
        {
            InitializeProperties();
            // This constructor leaves SettingsStore null, so UnregisterEventListeners would fail
            // on a page built only with it.
            PageHeight = KeyboardSizeCalculator.KeyboardPageHeight;
        }

        public KeyboardPageViewModel(IEnumerable<KeyboardKeyViewModel> keys, int rows, ISettingsStore settingsStore)
            : this()
        {
            SettingsStore = settingsStore;
            SettingsStore.RegisterSettingsChangedListener<KeyboardSize>(GazeSelectionSettings.KeyboardSize, KeyboardSizeChangedHandler);
            int keyHeight = KeyboardSizeCalculator.KeyHeight;
            foreach (KeyboardKeyViewModel key in keys)
            {
                // Each key gets the calculator's current height before it is added, so keys on a
                // new page match the current size.
                key.Height = keyHeight;
                Keys.Add(key);
            }

            Rows = rows;
        }

        public ObservableCollection<KeyboardKeyViewModel> Keys { get; private set; }
        public int PageHeight { get; protected set; }
        public int Rows { get; set; }
        protected ISettingsStore SettingsStore { get; set; }

        public virtual void UpdateKeyboardSize(bool updateVisuals)
        {
            PageHeight = KeyboardSizeCalculator.KeyboardPageHeight;
            int keyHeight = KeyboardSizeCalculator.KeyHeight;
            foreach (KeyboardKeyViewModel key in Keys)
            {
                key.Height = keyHeight;
            }
            if (updateVisuals)
            {
                // Refreshing the default view makes the bound view re-query the keys. The settings
                // handler skips this by passing false.
                CollectionViewSource.GetDefaultView(Keys).Refresh();
            }
        }

        public void UnregisterEventListeners()
        {
            SettingsStore.UnregisterSettingsChangedListener<KeyboardSize>(GazeSelectionSettings.KeyboardSize, KeyboardSizeChangedHandler);
        }

        protected void KeyboardSizeChangedHandler(object sender, SettingsChangedEventArgs<KeyboardSize> e)
        {
            // The enum value is read as a percentage: a value of 80 becomes a relative maximum
            // height of 0.8.
            KeyboardSizeCalculator.RelativeMaxHeight = ((int)e.NewValue * 0.01);
            UpdateKeyboardSize(false);
        }
        
        private void InitializeProperties()
        {
            Keys = new ObservableCollection<KeyboardKeyViewModel>();
        }
    }
}
