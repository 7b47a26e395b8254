/*
 * Chooses whether activation happens by fixation or by a switch.
 */
namespace Tobii.GazeSelection.Common.Settings
{
    public enum ActivationMethod
    {
        Fixation,
        Switch
    }
}
