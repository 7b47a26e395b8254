using System.Windows.Media;

namespace Tobii.QuavaRia.Client.Interaction.Wpf
{
    /// <summary>
    /// Identifies the region of a WPF element: the element itself.
    /// </summary>
    public class WpfInteractionRegionIdentifier
    {
        public WpfInteractionRegionIdentifier(Visual visual)
        {
            Visual = visual;
        }

        public Visual Visual { get; private set; }
    }
}
