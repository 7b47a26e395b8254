/*
 * Lets a component ask for a restart, passing a message string.
 */
namespace Tobii.GazeSelection.Common.Application
{
    public interface IRestartable
    {
        void Restart(string message);
    }
}
