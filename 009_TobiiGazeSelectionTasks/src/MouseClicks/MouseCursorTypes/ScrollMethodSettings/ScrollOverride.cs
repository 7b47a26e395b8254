using System.Xml.Serialization;
using Tobii.GazeSelection.Common.Win8;
using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes.Providers;

namespace Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes.ScrollMethodSettings
{
    /// <summary>
    /// Scroll with Method in windows of class ClassName owned by process ProcName while the screen
    /// is in Mode. Names compare without regard to case.
    /// </summary>
    public class ScrollOverride
    {
        [XmlAttribute]
        public string ProcName { get; set; }

        [XmlAttribute]
        public string ClassName { get; set; }

        [XmlAttribute]
        public MonitorMode Mode { get; set; }

        [XmlAttribute]
        public string Method { get; set; }

        [XmlIgnore]
        public IUserInteractionProvider Provider { get; set; }
    }
}
