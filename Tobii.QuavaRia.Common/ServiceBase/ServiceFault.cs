using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.ServiceBase
{
    /// <summary>
    /// Kind of fault a service operation reports to its client.
    /// </summary>
    [DataContract]
    public enum ServiceFault
    {
        [EnumMember] Unknown,
        [EnumMember] ArgumentNotSet,
        [EnumMember] ArgumentInvalid,
        [EnumMember] AuthorizationCodeMissing,
        [EnumMember] AuthorizationCodeInvalid,
        [EnumMember] LicenseInvalidOrNotSet
    }
}
