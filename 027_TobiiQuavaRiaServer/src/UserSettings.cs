/*
 * Holds one user's persisted profile data for DataContract serialization: the profile itself plus
 * two dictionaries keyed by client name, one of interaction settings and one of property
 * collections. Defaults are set both on construction and before deserializing, so the three
 * members start as empty instances either way. Each dictionary clones by copying itself into a new
 * instance of the same type, and the property dictionary compares by content.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server
{
    [DataContract(Name = "UserProfile", Namespace = "")]
    public class UserProfileDataContainer : SettingsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserProfileDataContainer" /> class.
        /// </summary>
        public UserProfileDataContainer()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so this callback sets the defaults
        /// before members are read; any member absent from stored data stays an empty instance
        /// instead of null.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializingCallback(StreamingContext c)
        {
            SetDefaultValues();
        }

        private void SetDefaultValues()
        {
            UserProfile = new UserProfile();
            ClientProperties = new ClientPropertyCollectionDictionary();
            ClientInteractionSettings = new ClientInteractionSettingsDictionary();
        }

        [DataMember]
        public UserProfile UserProfile { get; set; }

        [DataMember]
        public ClientInteractionSettingsDictionary ClientInteractionSettings { get; set; }

        [DataMember]
        public ClientPropertyCollectionDictionary ClientProperties { get; set; }
    }

    /// <summary>
    /// Dictionary holding information about client interaction settings when the server process is closed.
    /// </summary>
    [CollectionDataContract(Name = "ClientInteractionSettings", ItemName = "Client", KeyName = "Name", ValueName = "InteractionSettings", Namespace = "")]
    public class ClientInteractionSettingsDictionary : SettingsDictionary<InteractionSettings>
    {
        public ClientInteractionSettingsDictionary()
        {
        }

        public ClientInteractionSettingsDictionary(SettingsDictionary<InteractionSettings> data) : base(data)
        {
        }

        public override object Clone()
        {
            return new ClientInteractionSettingsDictionary(this);
        }
    }

    /// <summary>
    /// Dictionary holding information about client property collections when the server process is closed.
    /// </summary>
    [CollectionDataContract(Name = "ClientPropertyCollections", ItemName = "Client", KeyName = "Name", ValueName = "Properties", Namespace = "")]
    public class ClientPropertyCollectionDictionary : Dictionary<string, ClientPropertyCollection>, ICloneable
    {
        public ClientPropertyCollectionDictionary()
        {
        }

        public ClientPropertyCollectionDictionary(Dictionary<string, ClientPropertyCollection> data) : base(data)
        {
        }

        /// <summary>
        /// The Dictionary copy constructor copies the key/value pairs into a new dictionary, but
        /// the ClientPropertyCollection values themselves are shared, not cloned.
        /// </summary>
        public object Clone()
        {
            return new ClientPropertyCollectionDictionary(this);
        }

        /// <summary>
        /// Content equality: both sides need the same count, and every key here must exist in the
        /// other with values that are both null or Equals. For example, {a: X} against {b: X} has
        /// equal counts but fails because key a is missing.
        /// </summary>
        public override bool Equals(object obj)
        {
            var castedObj = obj as ClientPropertyCollectionDictionary;

            // Same type and same number of elements ensured in first check
            if (castedObj == null || castedObj.Count != Count)
            {
                return false;
            }
            
            foreach (var key in this.Keys)
            {
                ClientPropertyCollection castedObjValue;
                if (!castedObj.TryGetValue(key, out castedObjValue))
                {
                    return false;
                }

                var thisValue = this[key];
                if (thisValue != null)
                {
                    if (castedObjValue == null || !thisValue.Equals(castedObjValue))
                    {
                        return false;
                    }
                }
                else if (castedObjValue != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Equal dictionaries always share the same Count, so this stays consistent with Equals,
        /// but every dictionary of one size gets the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            // not really valid since the same Key can have two different values in two different collections
            return Count;
        }
    }
}
