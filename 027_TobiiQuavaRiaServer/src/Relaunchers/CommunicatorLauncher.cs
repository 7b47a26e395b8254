/*
 * Names the process that this launcher relaunches as "Communicator".
 */
namespace Tobii.QuavaRia.Server.Relaunchers
{
    public class CommunicatorLauncher : LauncherBase
    {
        public override string ProcessName { get; protected set; } = "Communicator";
    }
}
