using System;
using System.Runtime.Serialization;
using Tobii.QuavaRia.Utilities.Serialization;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Base of settings data contracts; Clone makes a deep copy through the data contract.
    /// </summary>
    [DataContract(Namespace = "")]
    public class SettingsBase : ICloneable
    {
        public virtual object Clone()
        {
            return SerializationHelper.FromXml(GetType(), SerializationHelper.ToXml(this));
        }
    }
}
