using System;

namespace Tobii.GazeSelection.Common.Settings
{
    /// <summary>
    /// One named, typed setting with a default; the name is filled in by SettingsStore through
    /// reflection on the private _name field.
    /// </summary>
    public class Setting<T> : ISetting
    {
        /// <summary>
        /// Readonly yet written once by SettingsStore via reflection; renaming this field breaks
        /// that lookup.
        /// </summary>
        private readonly string _name;
        private readonly T _defaultValue;

        public Setting()
        {
            _name = string.Empty;
            SaveToFile = true;
        }

        /// <summary>
        /// This constructor leaves _name null until SettingsStore sets it.
        /// </summary>
        public Setting(T defaultValue, bool saveToFile)
        {
            // Settings are restricted to immutable types to avoid shared instances to change value behind the back of the user.
            // IsPotentiallyMutable check in SettingStore enforces this rule.

            _defaultValue = defaultValue;
            SaveToFile = saveToFile;
        }

        public Setting(T defaultValue) : this(defaultValue, true)
        {
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// The creator is invoked immediately, so its result is fixed as the default.
        /// </summary>
        public Setting(Func<T> creator) : this(creator())
        {
        }

        public Setting(Func<T> creator, bool saveToFile) : this(creator(), saveToFile)
        {
        }

        public string Name
        {
            get { return _name; }
        }

        public object DefaultValue
        {
            get { return _defaultValue; }
        }

        public Type Type
        {
            get
            {
                // Returns the first generic argument of the runtime type, which is T for
                // Setting<T> itself.
                return GetType().GetGenericArguments()[0];
            }
        }

        public bool SaveToFile { get; protected set; }
    }
}
