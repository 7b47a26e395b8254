namespace Tobii.GazeSelection.Tasks.Resources
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for OverlayIcons.xaml
    /// </summary>
    public partial class OverlayIcons : ResourceDictionary
    {
    }
}
