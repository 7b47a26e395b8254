/*
 * Holds the serializable user profile state: a dictionary of profile settings keyed by profile
 * name, plus the name of the selected profile. UserProfileData creates its dictionary with an
 * ordinal case-insensitive comparer. The collection contract writes each entry as a User element
 * with Name and Settings parts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.Settings
{
    [DataContract(Namespace="")]
    public class UserProfileData
    {
        public UserProfileData()
        {
            // Ignoring case means "Default" and "DEFAULT" resolve to one profile entry.
            UserProfiles = new UserProfileDataContainerDictionary(StringComparer.OrdinalIgnoreCase);
        }

        [DataMember]
        public UserProfileDataContainerDictionary UserProfiles { get; set; }

        /// <summary>
        /// Nothing here checks that this name exists as a key in UserProfiles.
        /// </summary>
        [DataMember]
        public string CurrentUserProfileName { get; set; }
    }

    [CollectionDataContract(Name = "UserProfileDataContainerDictionary", ItemName = "User", KeyName = "Name", ValueName = "Settings", Namespace="")]
    public class UserProfileDataContainerDictionary : SettingsDictionary<UserProfileDataContainer>
    {
        public UserProfileDataContainerDictionary() : base() { }

        public UserProfileDataContainerDictionary(IEqualityComparer<string> comparer) : base(comparer) { }

        public UserProfileDataContainerDictionary(IDictionary<string, UserProfileDataContainer> data) : base(data) { }

        public UserProfileDataContainerDictionary(IDictionary<string, UserProfileDataContainer> data, IEqualityComparer<string> comparer) : base(data, comparer) { }

        /// <summary>
        /// The copy is built through the one-argument data constructor, which passes no comparer.
        /// </summary>
        public override object Clone()
        {
            return new UserProfileDataContainerDictionary(this);
        }
    }
}
