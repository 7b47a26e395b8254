using System;
using System.Collections.Generic;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Settings stored by name (of a client or a user profile).
    /// </summary>
    public abstract class SettingsDictionary<T> : Dictionary<string, T>, ICloneable
    {
        protected SettingsDictionary()
        {
        }

        protected SettingsDictionary(IEqualityComparer<string> comparer) : base(comparer)
        {
        }

        protected SettingsDictionary(IDictionary<string, T> data) : base(data)
        {
        }

        protected SettingsDictionary(IDictionary<string, T> data, IEqualityComparer<string> comparer) : base(data, comparer)
        {
        }

        public abstract object Clone();
    }
}
