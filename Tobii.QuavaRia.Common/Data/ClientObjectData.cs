using System;
using System.Runtime.Serialization;
using System.Windows;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// What a client tells the server about one of its interaction objects (regions, groups):
    /// its bounds in screen coordinates and its interaction properties, null meaning "inherit".
    /// </summary>
    [DataContract]
    public class ClientObjectData : IInteractionProperties
    {
        public ClientObjectData(Guid objectId)
        {
            ObjectId = objectId;
        }

        [DataMember] public Guid ObjectId { get; private set; }
        [DataMember] public ClientObjectType Type { get; set; }
        [DataMember] public Rect? BoundingRect { get; set; }
        [DataMember] public bool? Enabled { get; set; }
        [DataMember] public TimeSpan? DwellTime { get; set; }
        [DataMember] public bool? HideFeedbackIndicator { get; set; }
        [DataMember] public bool? CanActivate { get; set; }
        [DataMember] public bool? ModallyExclusive { get; set; }
        [DataMember] public bool? AlwaysInteractive { get; set; }
        [DataMember] public ActivationMethod? ActivationMethod { get; set; }
    }
}
