/*
 * Lets only one copy of the application run for a given unique id on the machine. Run first opens
 * a global named mutex. If that name already exists, the arguments are written one per line to a
 * named pipe of the same id, and this copy returns. Otherwise it acts on its startup switches,
 * starts an InputArgumentsReader on that pipe and runs the App. Arguments from later copies become
 * tasks on the App's user interface scheduler, and the first command that matches decides what the
 * running App does.
 */
namespace Tobii.GazeSelection.Startup
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Pipes;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Tobii.GazeSelection.Common.InputArgument;

    public class SingleInstanceApplicationContext : IDisposable
    {
        private static readonly string[] ShutdownArgs = { "-s", "-shutdown" };
        private static readonly string[] SleepArgs = { "-h", "-hide" };
        /// <summary>
        /// Both crash switches are compared ordinally and case-sensitively, unlike the alias
        /// arrays, so "-crashburn" is not a crash request.
        /// </summary>
        private const string ForceCrashArg = "-CRASHBURN";
        private const string ForceCrashContinuousArgs = "-forcecontinuouscrash";
        private static readonly string[] AboveNormalPriorityArgs = { "-an", "-abovenormal" };
        /// <summary>
        /// This field is static so the handle outlives this object; while the handle is open, the
        /// named mutex exists and later copies detect it.
        /// </summary>
        private static Mutex _mutex;
        private App _application;
        private InputArgumentsReader _inputArgumentReader;

        /// <summary>
        /// Every copy must pass the same uniqueId, because it names both the mutex and the pipe.
        /// The continuous crash switch is checked before the shutdown switch, so it reaches the App
        /// even alongside -s.
        /// </summary>
        public void Run(App app, string[] args, string uniqueId)
        {
            if (IsAlreadyRunning(uniqueId))
            {
                // The arguments go to the running copy, and this copy ends without using the App
                // it was given.
                ForwardArgs(args, uniqueId);
                return;
            }

            _application = app;

            if (ArgumentsContainsContinuousForcedCrashCommand(args))
            {
                _application.ForceCrash(true);
            }

            // A shutdown switch on a first copy has nothing to stop, so Run returns without
            // starting the App.
            if (ArgumentsContainShutdownCommand(args))
            {
                // we're done
            }
            else
            {
                if (ArgumentsContainAboveNormalPriorityCommand(args))
                {
                    BoostPriority();
                }

                var launchDetails = LaunchDetails.Parse(args);

                // A launch that only asks to hide the keyboard creates no reader and never runs
                // the App; asking for both show and hide carries on as a normal launch.
                if (launchDetails.HideKeyboard && !launchDetails.ShowKeyboard)
                {
                    return;
                }

                _application.LaunchDetails = launchDetails;

                // The reader listens under the same name that ForwardArgs connects to, so later
                // copies reach this one.
                _inputArgumentReader = new InputArgumentsReader(uniqueId);
                _inputArgumentReader.NewInputArgumentReceived += OnNewInputArgumentReceivedFromOtherInstance;
                _inputArgumentReader.Start();

                _application.InputArgumentsReaderToBeDisposed = _inputArgumentReader;

                _application.Run();
            }
        }

        public void Dispose() 
        {
            Dispose(true);
            GC.SuppressFinalize(this);           
        }

        /// <summary>
        /// Both fields may be null when Run forwarded its arguments or returned early, hence the
        /// checks; there is nothing unmanaged to release.
        /// </summary>
        protected virtual void Dispose(bool disposeManaged) 
        {
            if (disposeManaged) 
            {
                if (_application != null)
                {
                    _application.Dispose();
                }
                if (_inputArgumentReader != null)
                {
                    _inputArgumentReader.Dispose();
                }
            }
        }

        private static void BoostPriority()
        {
            var currentProcess = Process.GetCurrentProcess();
            currentProcess.PriorityClass = ProcessPriorityClass.AboveNormal;
        }
        
        private static bool ArgumentsContainShutdownCommand(IEnumerable<string> arguments)
        {
            // Returns true if any alias appears in any letter case, for example "-SHUTDOWN" or
            // "-s".
            return ShutdownArgs.Any(arg => arguments.Contains(arg, StringComparer.OrdinalIgnoreCase));
        }

        private static bool ArgumentsContainSleepCommand(IEnumerable<string> arguments)
        {
            return SleepArgs.Any(arg => arguments.Contains(arg, StringComparer.OrdinalIgnoreCase));
        }

        private static bool ArgumentsContainsForcedCrashCommand(IEnumerable<string> arguments)
        {
            return arguments.Contains(ForceCrashArg, StringComparer.Ordinal);
        }

        private static bool ArgumentsContainsContinuousForcedCrashCommand(IEnumerable<string> arguments)
        {
            return arguments.Contains(ForceCrashContinuousArgs, StringComparer.Ordinal);
        }

        private static bool ArgumentsContainAboveNormalPriorityCommand(IEnumerable<string> arguments)
        {
            return AboveNormalPriorityArgs.Any(arg => arguments.Contains(arg, StringComparer.OrdinalIgnoreCase));
        }

        private static void ForwardArgs(string[] args, string pipeName)
        {
            try
            {
                using (var pipeClient = new NamedPipeClientStream(pipeName))
                {
                    // Waits up to 2000 ms for the first copy's reader. On a timeout the arguments
                    // are dropped, but other connection errors still propagate to Run.
                    pipeClient.Connect(2000);
                    // Disposing the writer flushes the buffered lines before the pipe is closed.
                    using (var sw = new StreamWriter(pipeClient))
                    {
                        foreach (var arg in args)
                        {
                            sw.WriteLine(arg);
                        }
                    }
                }
            }
            catch (TimeoutException)
            {
                // nothing to do, just fail silently
            }
        }

        private static bool IsAlreadyRunning(string identifyingToken)
        {
            bool created;
            // created is false when a mutex with this name already exists. The Global prefix puts
            // the name in the machine-wide namespace, so copies in other sessions count too.
            _mutex = new Mutex(true, "Global\\" + identifyingToken, out created);

            if (created)
            {
                // Ownership is given up at once; only the open handle matters, because the check
                // relies on created, not on who holds the mutex.
                _mutex.ReleaseMutex();
                // Released first thing at exit, before a relaunch requested later starts the
                // new copy, so that copy runs instead of forwarding to this one.
                var mutex = _mutex;
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => mutex.Dispose();
            }

            return !created;
        }

        private void OnNewInputArgumentReceivedFromOtherInstance(object sender, InputArgumentsReceivedEventArgs inputArgumentReceivedEventArgs)
        {
            ParseArguments(inputArgumentReceivedEventArgs.Args.ToArray());
        }

        private void ParseArguments(string[] args)
        {
            // The work runs on the App's user interface scheduler, so App members are called from
            // there rather than from the thread that raised the event.
            new Task(() =>
                                  {
                                      // This check is also reached by tasks queued after a
                                      // shutdown command has set _application to null.
                                      if (_application == null)
                                      {
                                          return; // couldn't be created yet, just ignore start of process with input argument
                                      }

                                      // Commands are checked in a fixed order and the first match
                                      // returns; for example, {"-h", "-an"} only puts the App to
                                      // sleep and never boosts priority.
                                      if (ArgumentsContainShutdownCommand(args))
                                      {
                                          _inputArgumentReader.Dispose(); // dispose before running shutdown to free mutex for next start
                                          _application.Shutdown();
                                          _application = null;
                                          return;
                                      }
                                      if (ArgumentsContainSleepCommand(args))
                                      {
                                          _application.Sleep();
                                          return;
                                      }
                                      if (ArgumentsContainsForcedCrashCommand(args))
                                      {
                                          _application.ForceCrash(false);
                                          return;
                                      }
                                      if (ArgumentsContainsContinuousForcedCrashCommand(args))
                                      {
                                          _application.ForceCrash(true);
                                          return;
                                      }

                                      if (ArgumentsContainAboveNormalPriorityCommand(args))
                                      {
                                          BoostPriority();
                                      }

                                      var launchDetails = LaunchDetails.Parse(args);

                                      // allow reusing already running instance
                                      _application.LaunchDetails = launchDetails;

                                      // Show wins when both show and hide are set. Wakeup runs
                                      // only when neither is set, such as a plain relaunch with no
                                      // keyboard switches.
                                      if (launchDetails.ShowKeyboard)
                                      {
                                          _application.ShowKeyboard(launchDetails.KeyboardDockSide, launchDetails.CloseKeyboardOnEnterClick);
                                      }
                                      else if (launchDetails.HideKeyboard)
                                      {
                                          _application.HideKeyboard();
                                      }

                                      if (!launchDetails.ShowKeyboard && !launchDetails.HideKeyboard)
                                      {
                                          _application.Wakeup();
                                      }
                                  }).Start(_application.UserInterfaceScheduler);
        }
    }
}
