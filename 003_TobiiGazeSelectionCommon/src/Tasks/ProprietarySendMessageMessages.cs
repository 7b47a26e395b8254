/*
 * Custom message IDs at WM_APP plus 1 and plus 2, above the range of system-defined messages.
 */
namespace Tobii.GazeSelection.Common.Tasks
{
    public static class ProprietarySendMessageMessages
    {
        public const int HideGazeSelectionTaskbar = 0x8001;
        public const int CoverWindowsTaskbar = 0x8002;
    }
}
