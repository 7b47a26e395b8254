/*
 * Holds the current value of every setting declared as a public static field of the container
 * types, and fills in each setting's name from its field name by reflection. Values live in a
 * dictionary keyed by the setting object, and reads fall back to the setting's default when
 * nothing is stored. StoreValue notifies only when the value changes, calling strong listeners and
 * then weak listeners that are still alive. The shared Instance is built over
 * GazeSelectionSettings the first time it is read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Tobii.GazeSelection.Common.Settings
{
    public sealed class SettingsStore : ISettingsStore
    {
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so the reflection scan in the
        /// constructor runs once, on the first read of Instance.
        /// </summary>
        private static readonly Lazy<SettingsStore> Lazy = new Lazy<SettingsStore>(() => new SettingsStore(typeof(GazeSelectionSettings)));

        public static ISettingsStore Instance
        {
            get { return Lazy.Value; }
        }

        /// <summary>
        /// Each public static field must hold a Setting&lt;T&gt;, because any other value fails the
        /// ISetting cast, and a field name already added from an earlier container makes the
        /// dictionary Add throw.
        /// </summary>
        internal SettingsStore(params Type[] settingsContainerTypes)
        {
            foreach (var container in settingsContainerTypes)
            {
                var fields = container.GetFields(BindingFlags.Static | BindingFlags.Public);

                foreach (var settingField in fields)
                {
                    // _name is private to Setting<T>, so GetField finds it only when the field's
                    // declared type is exactly Setting<T>; for any other declared type nameField
                    // is null and the check below throws.
                    var genericType = settingField.FieldType;
                    var name = settingField.Name;

                    // get the name field in Setting<T>
                    var nameField = genericType.GetField("_name", BindingFlags.Instance | BindingFlags.NonPublic);

                    // get the setting, which has been set in the Settings class
                    var setting = (ISetting) settingField.GetValue(null);

                    // validate that the generic type is immutable
                    if (IsPotentiallyMutable(setting.Type))
                    {
                        // Value types and string pass, so Setting<int> or Setting<string> is
                        // accepted while a Setting<List<int>> field stops construction here.
                        throw new SettingsException("Only immutable types are allowed as generic type.");
                    }

                    if (nameField == null)
                    {
                        throw new SettingsException("Setting name cannot be null");
                    }

                    // set the name field to the name of the setting (based on the string name of the setting in the Settings class)
                    nameField.SetValue(setting, name);

                    // add the setting to a list with the name as key.
                    _settingsByName.Add(name, setting);

                    // store the default value of the setting in the settings values list, however, if the setting
                    // is hidden from the share settings functionality, then there is no reason to store the default value
                    // as this is only used during serialization.
                    if (Attribute.GetCustomAttribute(settingField, typeof(HiddenSettingAttribute)) == null)
                    {
                        // No listener can exist yet, so skipping notification loses nothing;
                        // hidden settings stay out of AllStoredSettings until stored, though reads
                        // still return their default.
                        StoreUntypedValueWithoutNotifyingSettingsChanged(setting, setting.DefaultValue);
                    }
                }
            }
        }

        /// <summary>
        /// Lists only settings with a stored value, not every registered setting, as a snapshot
        /// copy.
        /// </summary>
        public IEnumerable<ISetting> AllStoredSettings
        {
            get { return new ReadOnlyCollection<ISetting>(_settingsValues.Keys.ToList()); }
        }

        #region Fields

        private readonly Dictionary<string, ISetting> _settingsByName = new Dictionary<string, ISetting>();
        /// <summary>
        /// A missing key means the setting's default applies.
        /// </summary>
        private readonly Dictionary<ISetting, object> _settingsValues = new Dictionary<ISetting, object>();
        /// <summary>
        /// Each value is a List of EventHandler&lt;SettingsChangedEventArgs&lt;T&gt;&gt;, held as
        /// object because T differs between settings.
        /// </summary>
        private readonly Dictionary<object, object> _registeredSettingsChangedListeners = new Dictionary<object, object>();
        /// <summary>
        /// Each value is a List&lt;WeakReference&gt; whose targets are the handler delegates
        /// themselves.
        /// </summary>
        private readonly Dictionary<object, object> _registeredWeakSettingsChangedListeners = new Dictionary<object, object>();

        #endregion

        #region Methods

        /// <summary>
        /// Unboxes the stored object, so a value stored untyped with a type other than T throws
        /// InvalidCastException here.
        /// </summary>
        public T GetValueOrDefault<T>(Setting<T> setting)
        {
            return (T)GetValueOrDefault((ISetting)setting);
        }

        public object GetUntypedValueOrDefault(ISetting setting)
        {
            return GetValueOrDefault(setting);
        }

        /// <summary>
        /// Compares with the stored value, not the default: storing 100 into TaskbarWidth when
        /// nothing is stored saves and notifies, while storing 100 again does neither.
        /// </summary>
        public void StoreValue<T>(Setting<T> setting, T value)
        {
            if (!ValueShouldBeChanged(setting, value)) return;

            _settingsValues[setting] = value;

            NotifySettingChanged(setting, value);
        }

        /// <summary>
        /// Uses the same change check as StoreValue, but no listener hears of these updates.
        /// </summary>
        public void StoreUntypedValueWithoutNotifyingSettingsChanged(ISetting setting, object value)
        {
            if (!ValueShouldBeChanged(setting, value)) return;

            _settingsValues[setting] = value;
        }

        /// <summary>
        /// Afterwards every read falls back to DefaultValue, including for settings the constructor
        /// seeded, and no listener is told.
        /// </summary>
        public void ClearSettingsWithoutNotifyingSettingsChanged()
        {
            _settingsValues.Clear();
        }

        /// <summary>
        /// Matches the field names set by the constructor case-sensitively and returns null for an
        /// unknown name.
        /// </summary>
        public ISetting GetSettingByName(string settingName)
        {
            ISetting setting;

            return !_settingsByName.TryGetValue(settingName, out setting) ? null : setting;
        }

        public void RegisterSettingsChangedListener<T>(Setting<T> setting, EventHandler<SettingsChangedEventArgs<T>> handler)
        {
            List<EventHandler<SettingsChangedEventArgs<T>>> listeners;
            object obj;

            if (_registeredSettingsChangedListeners.TryGetValue(setting, out obj))
            {
                listeners = (List<EventHandler<SettingsChangedEventArgs<T>>>)obj;
            }
            else
            {
                listeners = new List<EventHandler<SettingsChangedEventArgs<T>>>();
                _registeredSettingsChangedListeners.Add(setting, listeners);
            }

            listeners.Add(handler);
        }

        /// <summary>
        /// Only the delegate is weakly held, so the caller must keep the returned handler reachable
        /// or it can be collected and stop firing; each call also drops entries already collected.
        /// </summary>
        public object RegisterWeakSettingsChangedListener<T>(Setting<T> setting, EventHandler<SettingsChangedEventArgs<T>> handler)
        {
            List<WeakReference> listeners;
            object obj;

            if (_registeredWeakSettingsChangedListeners.TryGetValue(setting, out obj))
            {
                listeners = (List<WeakReference>)obj;
            }
            else
            {
                listeners = new List<WeakReference>();
                _registeredWeakSettingsChangedListeners.Add(setting, listeners);
            }

            listeners.Add(new WeakReference(handler));

            var deadListeners = new List<WeakReference>();

            foreach (var listener in listeners)
            {
                var l = listener.Target as EventHandler<SettingsChangedEventArgs<T>>;

                if (l == null)
                {
                    deadListeners.Add(listener);
                }
            }

            foreach (var deadListener in deadListeners)
            {
                listeners.Remove(deadListener);
            }

            return handler;
        }

        /// <summary>
        /// Searches only the strong listener lists, so a handler added through the weak method
        /// makes this throw; a handler added twice needs two calls to be removed.
        /// </summary>
        public void UnregisterSettingsChangedListener<T>(Setting<T> setting, EventHandler<SettingsChangedEventArgs<T>> handler)
        {
            object obj;

            if (_registeredSettingsChangedListeners.TryGetValue(setting, out obj))
            {
                var listeners = (List<EventHandler<SettingsChangedEventArgs<T>>>)obj;

                if (!listeners.Contains(handler))
                {
                    throw new InvalidOperationException("Can not unregister a listener that has not been registered.");
                }

                listeners.Remove(handler);
            }
            else
            {
                throw new InvalidOperationException("Can not unregister a listener that has not been registered.");
            }
        }

        #endregion

        #region Private Methods

        private static bool IsPotentiallyMutable(Type genericType)
        {
            return genericType.IsValueType == false && genericType != typeof(string);
        }

        /// <summary>
        /// True when nothing is stored yet; otherwise uses the old value's Equals, so boxed 5
        /// against boxed 5, or null against null, counts as no change.
        /// </summary>
        private bool ValueShouldBeChanged(ISetting setting, object newValue)
        {
            object oldValue;

            if (!_settingsValues.TryGetValue(setting, out oldValue)) return true;

            if (oldValue == null) return newValue != null;

            return !oldValue.Equals(newValue);
        }

        /// <summary>
        /// Strong listeners run before weak ones; iterating over ToList copies lets a handler
        /// register or unregister during the callback, and collected weak entries are removed after
        /// the loop.
        /// </summary>
        private void NotifySettingChanged<T>(Setting<T> setting, T value)
        {
            object obj;
            if (_registeredSettingsChangedListeners.TryGetValue(setting, out obj))
            {
                var listeners = (List<EventHandler<SettingsChangedEventArgs<T>>>)obj;

                foreach (var settingsChanged in listeners.ToList())
                {
                    settingsChanged.Invoke(this, new SettingsChangedEventArgs<T>(setting, value));
                }
            }

            if (_registeredWeakSettingsChangedListeners.TryGetValue(setting, out obj))
            {
                var weakListeners = (List<WeakReference>)obj;
                var deadListeners = new List<WeakReference>();

                foreach (var weakListener in weakListeners.ToList())
                {
                    var l = weakListener.Target as EventHandler<SettingsChangedEventArgs<T>>;
                    if (l != null)
                    {
                        l.Invoke(this, new SettingsChangedEventArgs<T>(setting, value));
                    }
                    else
                    {
                        deadListeners.Add(weakListener);
                    }
                }

                foreach (var deadListener in deadListeners)
                {
                    weakListeners.Remove(deadListener);
                }
            }
        }

        private object GetValueOrDefault(ISetting setting)
        {
            object value;

            // A stored null is returned as null, not replaced by the default.
            return !_settingsValues.TryGetValue(setting, out value) ? setting.DefaultValue : value;
        }

        #endregion
    }

    /// <summary>
    /// A fresh instance is built for each listener call, carrying the changed setting and its new
    /// value.
    /// </summary>
    public class SettingsChangedEventArgs<T> : EventArgs
    {
        public SettingsChangedEventArgs(Setting<T> setting, T value)
        {
            ChangedSetting = setting;
            NewValue = value;
        }

        public Setting<T> ChangedSetting { get; private set; }

        public T NewValue { get; private set; }
    }
}
