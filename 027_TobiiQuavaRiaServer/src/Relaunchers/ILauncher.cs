namespace Tobii.QuavaRia.Server.Relaunchers
{
    using System.Threading.Tasks;

    /// <summary>
    /// A Launcher is able to determine if a component is currently running on the system, 
    /// as well as an ability to launch a component such that it is properly running afterwards.
    /// </summary>
    public interface ILauncher
    {
        /// <summary>
        /// The process name of the component being monitored and launched by the launcher.
        /// </summary>
        string ProcessName { get; }

        /// <summary>
        /// Performs a check if a particular service or application is currently 
        /// running on the system.
        /// </summary>
        /// <returns>
        /// Running check result
        /// true if running, false otherwise.
        /// </returns>
        bool CheckIsRunning();

        /// <summary>
        /// Launches the component.
        /// </summary>
        /// <returns>
        /// Asynchronous task.
        /// </returns>
        Task Launch();
    }
}
