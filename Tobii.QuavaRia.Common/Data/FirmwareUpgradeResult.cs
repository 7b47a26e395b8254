using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// How a firmware upgrade ended.
    /// </summary>
    [DataContract]
    public enum FirmwareUpgradeResult
    {
        [EnumMember] Success,
        [EnumMember] BadFile,
        [EnumMember] Error
    }
}
