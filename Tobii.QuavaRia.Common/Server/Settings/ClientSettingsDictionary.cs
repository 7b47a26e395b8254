using System.Runtime.Serialization;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.Settings
{
    /// <summary>
    /// The settings of each client, by client name.
    /// </summary>
    [CollectionDataContract(Name = "ClientSettings", ItemName = "Client", KeyName = "Name", ValueName = "Settings", Namespace = "")]
    public class ClientSettingsDictionary : SettingsDictionary<ClientSettings>
    {
        public ClientSettingsDictionary()
        {
        }

        public ClientSettingsDictionary(SettingsDictionary<ClientSettings> data) : base(data)
        {
        }

        public override object Clone()
        {
            return new ClientSettingsDictionary(this);
        }
    }
}
