/*
 * Declares an empty ShortcutsIcons class with no members.
 */
namespace Tobii.GazeSelection.Tasks.Shortcuts.Resources
{
    public class ShortcutsIcons
    {
    }
}
