using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Named string values a client stores in a user profile.
    /// </summary>
    [CollectionDataContract(Name = "ClientProperties", ItemName = "Property", KeyName = "Name", ValueName = "Value", Namespace = "")]
    public class ClientPropertyCollection : Dictionary<string, string>
    {
        public override bool Equals(object obj)
        {
            var other = obj as ClientPropertyCollection;
            if (other == null || other.Count != Count)
                return false;

            string value;
            return this.All(pair => other.TryGetValue(pair.Key, out value) && value == pair.Value);
        }

        public override int GetHashCode()
        {
            return Count;
        }
    }
}
