using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Tobii.QuavaRia.Common.SingleInstanceApplication
{
    /// <summary>
    /// Runs one instance of an application per identifier: a second start hands its arguments to
    /// the running instance (whose InputArgumentsReader with the same identifier receives them,
    /// one argument per line) and ends.
    /// </summary>
    public class SingleInstanceContext
    {
        private Mutex _mutex;

        public void Run(Application application, string[] args, string uniqueId)
        {
            if (IsAlreadyRunning(uniqueId))
            {
                ForwardArgs(args, uniqueId);
                return;
            }

            application.Run();
        }

        /// <summary>
        /// True when another instance holds the identifier. The first caller keeps holding it until
        /// its process exits, and releases it first thing then, before a relaunch requested later
        /// starts the new copy, so that copy runs instead of forwarding to this one.
        /// </summary>
        protected bool IsAlreadyRunning(string uniqueId)
        {
            bool created;
            var mutex = new Mutex(true, "Global\\" + uniqueId, out created);
            if (!created)
            {
                mutex.Dispose();
                return true;
            }

            _mutex = mutex;
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => mutex.Dispose();
            return false;
        }

        /// <summary>
        /// Sends the arguments to the running instance; they are dropped when it does not answer
        /// within two seconds.
        /// </summary>
        protected void ForwardArgs(string[] args, string uniqueId)
        {
            try
            {
                using (var pipeClient = new NamedPipeClientStream(uniqueId))
                {
                    pipeClient.Connect(2000);
                    using (var writer = new StreamWriter(pipeClient))
                    {
                        foreach (var arg in args)
                        {
                            writer.WriteLine(arg);
                        }
                    }
                }
            }
            catch (TimeoutException)
            {
            }
        }
    }
}
