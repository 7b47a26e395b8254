using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Kind of a client's interaction object: a region or a group of regions.
    /// </summary>
    [DataContract]
    public enum ClientObjectType
    {
        [EnumMember] Region,
        [EnumMember] Group
    }
}
