/*
 * Initializes the SDK library once, under a lock, and records that it has done so.
 */
namespace Tobii.EyeTracking.Extension.Dranemex3
{
    using Tobii.EyeTracking.IO;

    internal static class Dranemex3Library
    {
        public static void Init()
        {
            try
            {
                // The flag is tested and set under the lock that wraps Library.Init, so concurrent
                // callers run Init at most once.
                lock (SyncRoot)
                {
                    if (IsInitialized)
                    {
                        return;
                    }

                    Library.Init();

                    // Set only after Library.Init returns; if Init throws, the flag stays false
                    // and a later call tries again.
                    IsInitialized = true;
                }
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        #region Fields

        private static readonly object SyncRoot;

        private static bool _isInitialized;

        #endregion Fields

        #region Constructor

        static Dranemex3Library()
        {
            SyncRoot = new object();
        }

        #endregion Constructor

        #region Properties

        public static bool IsInitialized
        {
            get
            {
                // The lock is reentrant, so Init can use this property while already holding
                // SyncRoot.
                lock (SyncRoot)
                {
                    return _isInitialized;
                }
            }

            private set
            {
                lock (SyncRoot)
                {
                    _isInitialized = value;
                }
            }
        }
        #endregion Properties
    }
}
