/*
 * Members carry explicit integers, so (int)KeyboardSize.Large gives 33 and Small gives 24.
 */
namespace Tobii.GazeSelection.Common.Settings
{
    public enum KeyboardSize
    {
        Small = 24,
        Large = 33,
    }
}
