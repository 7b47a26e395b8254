/*
 * Lists the states of an eye tracker connection, from Closed through Disposed.
 */
namespace Tobii.QuavaRia.Server.EyeTracking
{
    public enum EyeTrackerConnectionState
    {
        Closed, OpeningAsync, Open, OpenAndAuthorized, Refused, Faulted, Disposed
    }
}
