using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// This class wraps the native SDK main loop.
    /// </summary>
    public class MainLoop
    {
        private static readonly object _lock = new object();

        private static MainLoop _instance;

        private readonly MainLoopWrapperThread _wrapperThread;

        /// <summary>
        /// Throws InvalidOperationException when Library.Init has not run, so Instance fails the
        /// same way.
        /// </summary>
        private MainLoop()
        {
            Library.CheckInit();

            _wrapperThread = new MainLoopWrapperThread();
        }

        /// <summary>
        /// Gets the one and only main loop instance.
        /// </summary>
        public static MainLoop Instance
        {
            get
            {
                // The lock makes concurrent first calls create only one main loop and one wrapper
                // thread.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new MainLoop();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// The MainLoopWrapper for this main loop.
        /// </summary>
        public MainLoopWrapper MainLoopWrapper
        {
            get { return _wrapperThread.MainLoopWrapper; }
        }

        
    }
}
