using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Geometry of the screen and the eye tracker mount, from which the calibration plane is
    /// computed: screen diagonal (inches), distances and offsets (mm), angles (degrees).
    /// </summary>
    [DataContract]
    public class CalibPlaneParameters
    {
        [DataMember] public double ScreenSize { get; set; }
        [DataMember] public double Distance { get; set; }
        [DataMember] public double Height { get; set; }
        [DataMember] public double Angle { get; set; }
        [DataMember] public double MountOffsetX { get; set; }
        [DataMember] public double MountOffsetY { get; set; }
        [DataMember] public double MountOffsetZ { get; set; }
        [DataMember] public double MountAngle { get; set; }
    }
}
