using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes.ScrollMethodSettings
{
    /// <summary>
    /// The root of ScrollOverrides.xml.
    /// </summary>
    [XmlRoot("ScrollOverrides")]
    public class ScrollOverrides
    {
        [XmlElement("ScrollOverride")]
        public Collection<ScrollOverride> Items { get; set; }
    }
}
