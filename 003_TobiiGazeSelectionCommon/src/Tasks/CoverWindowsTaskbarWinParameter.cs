/*
 * CoverTaskbar is 1 and DoNotCoverTaskbar is 0, so the default is DoNotCoverTaskbar.
 */
namespace Tobii.GazeSelection.Common.Tasks
{
    public enum CoverWindowsTaskbarWinParameter
    {
        CoverTaskbar = 1,
        DoNotCoverTaskbar = 0
    }
}
