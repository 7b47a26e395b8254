using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Tobii.QuavaRia.Server.Relaunchers
{
    /// <summary>
    /// Relaunches a client program by its process name; the shell finds the program through its
    /// registered application path.
    /// </summary>
    public abstract class LauncherBase : ILauncher
    {
        public abstract string ProcessName { get; protected set; }

        public bool CheckIsRunning()
        {
            return Process.GetProcessesByName(ProcessName).Any();
        }

        public Task Launch()
        {
            return Task.Run(() =>
                {
                    if (!CheckIsRunning())
                    {
                        Process.Start(new ProcessStartInfo(ProcessName + ".exe") { UseShellExecute = true });
                    }
                });
        }
    }
}
