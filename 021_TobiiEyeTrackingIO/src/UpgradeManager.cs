using System;
using System.Collections.Generic;
using System.IO;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// This class exposed functions for upgrading firmware on supported devices.
    /// </summary>
    public static class UpgradeManager
    {
        /// <summary>
        /// Keeps each in-flight reporter reachable until its upgrade completes, so its native
        /// callbacks are not collected mid-upgrade.
        /// </summary>
        private static readonly List<ProgressReporter> _outstandingUpgrades;

        static UpgradeManager()
        {
            _outstandingUpgrades = new List<ProgressReporter>();
        }

        /// <summary>
        /// Performs a pre-upgrade check of whether the package is compatible with the supplied eye tracking unit.
        /// </summary>
        /// <param name="filePath">The path to the firmware upgrade package.</param>
        /// <param name="unitToUpgrade">An eye tracker to check compatibility with.</param>
        /// <param name="errorCode">If there is an error, the error code is sent with this parameter.</param>
        /// <returns>true if the supplied upgrade package is compatible with the supplied eyetracking unit, otherwise false.</returns>
        public static bool UpgradePackageIsCompatibleWithDevice(string filePath, EyeTrackerInfo unitToUpgrade, out int errorCode)
        {
            Library.CheckInit();

            // The whole package is read into memory; a missing file throws before any native call.
            var packageBytes = ReadBytesFromFile(filePath);
            uint returnResult;
            using (var upgradePackage = new UpgradePackageWrapper(packageBytes))
            {
                IntPtr coreError = IntPtr.Zero;
                returnResult = CoreExternals.tobii_sdk_upgrade_package_is_compatible_with_device(MainLoop.Instance.MainLoopWrapper.RawMainLoop,
                                                                                                 upgradePackage.RawUpgradePackage,
                                                                                                 unitToUpgrade.InternalDeviceInfo.RawDeviceInfo,
                                                                                                 ref coreError);
                // The native error is read and then destroyed here; zero means no error was
                // reported.
                errorCode = ErrorCodeFromCoreError(coreError, true);                
            }

            // Any non-zero native result counts as compatible.
            return Convert.ToBoolean(returnResult);
        }

        /// <summary>
        /// Begins an asynchronous firmware upgrade.
        /// </summary>
        /// <param name="filePath">The firmware firmware upgrade package to use.</param>
        /// <param name="unitToUpgrade">The eye tracker that should be upgraded with this firmware upgrade.</param>
        /// <param name="threadingOptions">The treading options that should be used for events on IProgressReporter.</param>
        /// <returns>IProgressReporter that can be used to monitor progress.</returns>
        public static IProgressReporter BeginUpgrade(string filePath, EyeTrackerInfo unitToUpgrade, EventThreadingOptions threadingOptions)
        {
            // Reporter is registered before the native call so no completion callback can arrive
            // unseen.
            Library.CheckInit();
            var reporter = new ProgressReporter(threadingOptions);
            
            reporter.UpgradeCompleted += reporter_UpgradeCompleted;
            _outstandingUpgrades.Add(reporter);

            try
            {
                var packageBytes = ReadBytesFromFile(filePath);
                using (var upgradePackage = new UpgradePackageWrapper(packageBytes))
                {
                    IntPtr coreError = IntPtr.Zero;
                    CoreExternals.tobii_sdk_upgrade_begin(MainLoop.Instance.MainLoopWrapper.RawMainLoop, upgradePackage.RawUpgradePackage, unitToUpgrade.InternalDeviceInfo.RawDeviceInfo, reporter.InternalProgressReporter.RawProgressReporter, ref coreError);
                    EyeTrackerException.ThrowOnError(coreError);
                }
            }
            catch
            {
                reporter.UpgradeCompleted -= reporter_UpgradeCompleted;
                _outstandingUpgrades.Remove(reporter);
                throw;
            }

            return reporter;
        }

        private static byte[] ReadBytesFromFile(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (var reader = new BinaryReader(stream))
                {
                    // Length is cast to int, so the package must be smaller than 2 GB.
                    int length = (int)(stream.Length);
                    return reader.ReadBytes(length);
                }
            }
        }

        /// <summary>
        /// Runs on the reporter's event context once the upgrade ends, successful or not, and
        /// releases the reporter from the list.
        /// </summary>
        private static void reporter_UpgradeCompleted(object sender, UpgradeCompletedEventArgs e)
        {
            var reporter = sender as ProgressReporter;
            if (reporter != null)
            {
                reporter.UpgradeCompleted -= reporter_UpgradeCompleted;
                _outstandingUpgrades.Remove(reporter);
            }
        }

        private static int ErrorCodeFromCoreError(IntPtr coreError, bool destroyOriginal)
        {
            if (coreError == IntPtr.Zero)
            {
                return 0;
            }
            
            uint result = CoreExternals.tobii_sdk_error_get_code(coreError);
            
            if (destroyOriginal)
            {
                CoreExternals.tobii_sdk_error_destroy(coreError);
            }
            
            return (int)result;

        }
    }
}
