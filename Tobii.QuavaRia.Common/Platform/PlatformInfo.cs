using System;
using Tobii.QuavaRia.Utilities.Registry;

namespace Tobii.QuavaRia.Common.Platform
{
    /// <summary>
    /// The platform the suite is installed on, as the installation records it in the registry
    /// (local machine, PlatformRegistryKey: values PlatformType and PlatformModel). Without a
    /// record the platform is an ordinary computer (Win32) of unknown model.
    /// </summary>
    public class PlatformInfo
    {
        public const string PlatformRegistryKey = @"SOFTWARE\Tobii Peltemex\Gaze Interaction";

        public PlatformInfo(IErrorReportingService errorReportingService)
        {
            PlatformType = PlatformType.Win32;
            PlatformModel = PlatformModel.Unknown;
            try
            {
                using (var key = RegistryHelper.OpenSubkeyOfLocalMachine(PlatformRegistryKey))
                {
                    PlatformType type;
                    if (Enum.TryParse(key.GetValue("PlatformType"), true, out type))
                        PlatformType = type;

                    PlatformModel model;
                    if (Enum.TryParse(key.GetValue("PlatformModel"), true, out model))
                        PlatformModel = model;
                }
            }
            catch (RegistryException ex)
            {
                errorReportingService.LogWarn("The platform could not be read from the registry; an ordinary computer is assumed.", ex);
            }
            errorReportingService.LogInfoFormat("Platform: {0}, model {1}.", PlatformType, PlatformModel);
        }

        public PlatformType PlatformType { get; private set; }

        public PlatformModel PlatformModel { get; private set; }

        /// <summary>
        /// Whether the screen can be rotated, so gaze and calibration must follow its orientation.
        /// </summary>
        public bool SupportsRotation
        {
            get { return PlatformType == PlatformType.Windows8Tablet || PlatformModel == PlatformModel.IntegratedTouch; }
        }
    }
}
