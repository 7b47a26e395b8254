using System.Threading;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Server
{

    public static class Startup
    {

        /// <summary>
        /// This function is the entry point for this application
        /// </summary>
        /// <param name="args">Any command line arguments sent to this application</param>
        [System.STAThreadAttribute()]
        public static void Main(string[] args)
        {
            // The name makes this thread identifiable in logs and debuggers; the STA attribute is
            // required for the WPF and Windows Forms UI.
            Thread.CurrentThread.Name = "Server_STAThread";

            ServerSingleInstanceContext serverContext = new ServerSingleInstanceContext();            
            // Every copy must pass this same identifier, since it is what the running-instance
            // check matches on.
            serverContext.Run(args, "ED6DD935-3E71-42B6-B28C-D67ED989ED28");
        }

    }
}
