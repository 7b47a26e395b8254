using System;
using System.Collections.Generic;

namespace Tobii.GazeSelection.Common.Settings
{
    /// <summary>
    /// A store providing information on Gaze Selections settings and allowing the changing of all predefined settings.
    /// </summary>
    /// <remarks>
    /// N.B. Implementing this interface with a store lacking a subset of the Gaze Selection settings (such as a
    /// settings store providing settings information for the Gaze Selection Shortcuts process) may result in
    /// correctly-functioning code falling over.
    /// </remarks>
    public interface ISettingsStore
    {
        /// <summary>
        /// Settings that can be read or changed through this store.
        /// </summary>
        IEnumerable<ISetting> AllStoredSettings { get; }
        
        /// <summary>
        /// Returns the setting's DefaultValue when no value is stored.
        /// </summary>
        T GetValueOrDefault<T>(Setting<T> setting);
        object GetUntypedValueOrDefault(ISetting setting);
        void StoreValue<T>(Setting<T> setting, T value);
        /// <summary>
        /// Bypasses change listeners, which suits bulk loading; listeners will not see these
        /// values.
        /// </summary>
        void StoreUntypedValueWithoutNotifyingSettingsChanged(ISetting setting, object value);
        /// <summary>
        /// Clears every value without notifying listeners, so readers fall back to defaults.
        /// </summary>
        void ClearSettingsWithoutNotifyingSettingsChanged();
        ISetting GetSettingByName(string settingName);

        void RegisterSettingsChangedListener<T>(Setting<T> setting, EventHandler<SettingsChangedEventArgs<T>> handler);
        /// <summary>
        /// The returned object has to be kept alive, or the weak listener may be collected.
        /// </summary>
        object RegisterWeakSettingsChangedListener<T>(Setting<T> setting, EventHandler<SettingsChangedEventArgs<T>> handler);
        void UnregisterSettingsChangedListener<T>(Setting<T> setting, EventHandler<SettingsChangedEventArgs<T>> handler);
    }
}
