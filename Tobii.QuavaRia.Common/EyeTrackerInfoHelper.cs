using System;
using System.Text.RegularExpressions;
using System.Windows;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Facts about eye trackers read from their serial numbers and firmware versions. The serial
    /// number of an integrated system starts with its generation ("IS2", "IS3", "IS4").
    /// </summary>
    public static class EyeTrackerInfoHelper
    {
        /// <summary>Nearest distance (mm) at which the tracker sees the eyes.</summary>
        public const double NearLimitOfBox = 450;

        /// <summary>Farthest distance (mm) at which the tracker sees the eyes.</summary>
        public const double FarLimitOfBox = 850;

        /// <summary>Largest gaze angle (degrees) from the screen's centre that is tracked well.</summary>
        private const double MaxGazeAngle = 35;

        private static readonly Regex VersionPattern = new Regex(@"\d+(\.\d+){1,3}");

        public static bool IsIntegratedSystem2(string serialNumber) { return HasPrefix(serialNumber, "IS2"); }
        public static bool IsIntegratedSystem3(string serialNumber) { return HasPrefix(serialNumber, "IS3"); }
        public static bool IsIntegratedSystem4(string serialNumber) { return HasPrefix(serialNumber, "IS4"); }

        public static bool IsIntegratedSystem2(EyeTrackerInfo info) { return info != null && IsIntegratedSystem2(info.SerialNumber); }
        public static bool IsIntegratedSystem3(EyeTrackerInfo info) { return info != null && IsIntegratedSystem3(info.SerialNumber); }
        public static bool IsIntegratedSystem4(EyeTrackerInfo info) { return info != null && IsIntegratedSystem4(info.SerialNumber); }

        /// <summary>
        /// The first version number in the text (e.g. "2.9.0" in "is4-firmware-2.9.0.tpkg"), or
        /// null when it holds none.
        /// </summary>
        public static Version ParseFirmwareVersionNumber(string firmwareVersion)
        {
            if (string.IsNullOrEmpty(firmwareVersion))
                return null;

            Match match = VersionPattern.Match(firmwareVersion);
            Version version;
            return match.Success && Version.TryParse(match.Value, out version) ? version : null;
        }

        /// <summary>
        /// A calibration can be improved or have points removed only on the firmware it was made
        /// with.
        /// </summary>
        public static bool IsCalibrationModificationAllowed(string serialNumber, string firmwareVersion, string calibrationFirmwareVersion)
        {
            if (string.IsNullOrEmpty(serialNumber))
                return false;

            Version current = ParseFirmwareVersionNumber(firmwareVersion);
            return current != null && current == ParseFirmwareVersionNumber(calibrationFirmwareVersion);
        }

        /// <summary>
        /// The information of a connected tracker. The nearest usable distance grows with the
        /// screen: the user must sit far enough for every screen corner to be within the gaze
        /// angle the tracker handles well.
        /// </summary>
        public static EyeTrackerInfo CreateEyeTrackerInfo(string model, string serialNumber, string firmwareVersion,
            Size screenSize, IErrorReportingService errorReportingService)
        {
            double halfDiagonal = Math.Sqrt(screenSize.Width * screenSize.Width + screenSize.Height * screenSize.Height) / 2;
            double minDistance = Math.Min(FarLimitOfBox, Math.Max(NearLimitOfBox, halfDiagonal / Math.Tan(MaxGazeAngle * Math.PI / 180)));

            var info = new EyeTrackerInfo
            {
                ProductName = model,
                FriendlyName = string.IsNullOrEmpty(model) ? serialNumber : model,
                SerialNumber = serialNumber,
                FirmwareVersion = firmwareVersion,
                DynamicMinDistance = minDistance,
                DistanceToFarLimitOfBox = FarLimitOfBox
            };
            errorReportingService.LogInfoFormat("Eye tracker {0} ({1}), firmware {2}; usable from {3:F0} to {4:F0} mm.",
                info.FriendlyName, serialNumber, firmwareVersion, minDistance, FarLimitOfBox);
            return info;
        }

        private static bool HasPrefix(string serialNumber, string prefix)
        {
            return serialNumber != null && serialNumber.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
