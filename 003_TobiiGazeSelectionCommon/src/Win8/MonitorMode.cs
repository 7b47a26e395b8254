/*
 * What a monitor shows; Desktop is the zero value and hence the default.
 */
namespace Tobii.GazeSelection.Common.Win8
{
    public enum MonitorMode
    {
        Desktop,
        Launcher,
        MetroApp
    }
}
