using System.Runtime.Serialization;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// The screen as the eye tracker sees it: the lower left, upper left and upper right corners
    /// in the tracker's coordinate system (mm).
    /// </summary>
    [DataContract]
    public class CalibPlane
    {
        [DataMember] public double LowerLeftX { get; set; }
        [DataMember] public double LowerLeftY { get; set; }
        [DataMember] public double LowerLeftZ { get; set; }
        [DataMember] public double UpperLeftX { get; set; }
        [DataMember] public double UpperLeftY { get; set; }
        [DataMember] public double UpperLeftZ { get; set; }
        [DataMember] public double UpperRightX { get; set; }
        [DataMember] public double UpperRightY { get; set; }
        [DataMember] public double UpperRightZ { get; set; }
    }
}
