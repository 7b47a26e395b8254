using System.Runtime.Serialization;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.Settings
{
    /// <summary>
    /// What the server settings file holds: the server, eye tracker and client settings.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ServerSettingsData
    {
        public ServerSettingsData()
        {
            SetDefaultValues();
        }

        [OnDeserializing]
        private void OnDeserializingCallback(StreamingContext c)
        {
            SetDefaultValues();
        }

        private void SetDefaultValues()
        {
            ServerSettings = new ServerSettings();
            EyeTrackerSettings = new EyeTrackerSettings();
            ClientSettings = new ClientSettingsDictionary();
        }

        [DataMember]
        public ServerSettings ServerSettings { get; set; }

        [DataMember]
        public EyeTrackerSettings EyeTrackerSettings { get; set; }

        [DataMember]
        public ClientSettingsDictionary ClientSettings { get; set; }
    }
}
