using System;
using Tobii.EyeTracking.IO.Glue;
using Tobii.EyeTracking.IO.Xds;
using Tobii.EyeTracking.IO.Xds.Converters;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Static class that initializes the native SDK before it is used. Call Library.Init before using anything else in the library.
    /// </summary>
    public static class Library
    {
        private static bool _init;

        /// <summary>
        /// Initializes the library. This must be called before using any other function and class in this library.
        /// </summary>
        public static void Init()
        {
            IntPtr error = IntPtr.Zero;

            // Native init must succeed before converters are registered and the flag is set, so a
            // failed init leaves IsInitialized false.
            CoreExternals.tobii_sdk_init(ref error);
            EyeTrackerException.ThrowOnError(error);
            // Gaze rows, columns and 2D/3D points cannot be converted until these are registered.
            SetupTypeConverters();
            _init = true;
        }

        /// <summary>
        /// Gets a value indicating whether the library is initialized.
        /// </summary>
        public static bool IsInitialized
        {
            get { return _init; }
        }

        /// <summary>
        /// Check that the library is properly initialized. Otherwise throw.
        /// </summary>
        internal static void CheckInit()
        {
            if (!_init)
            {
                throw new InvalidOperationException("Library isn't initialized. You must call Library.Init() before using any types in this library.");
            }
        }

        private static void SetupTypeConverters()
        {
            XdsTypeConverterRegistry.Instance.Register(new XdsRowConverter());
            XdsTypeConverterRegistry.Instance.Register(new XdsColumnConverter());
            XdsTypeConverterRegistry.Instance.Register(new Point2DConverter());
            XdsTypeConverterRegistry.Instance.Register(new Point3DConverter());
        }
    }
}
