using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Tests;
using Xunit;

namespace Tobii.QuavaRia.EyeControlOptions.Tests
{
    public class EyeTrackerSettingsTests
    {
        private const string ClientName = "Gaze Interaction Settings";

        [Fact]
        public void TheDeviceInformationOfAServerThatHasReadNoTracker_HoldsEmptyTexts()
        {
            using (new TestServer(ClientName))
            {
                // The information panel combines the firmware folder with the product name.
                var device = EyeTracker.DeviceInformation;
                Assert.Equal(new[] { "", "", "" }, new[] { device.ProductName, device.SerialNumber, device.FirmwareVersion });
            }
        }

        [Fact]
        public void ACalibrationFromTheSettingsApp_RunsThePositioningGuideForTheProfilesTimeout()
        {
            using (var server = new TestServer(ClientName))
            {
                // CalibSettingsViewModel.Calibrate sets whether the guide runs, not for how long.
                Calibration.Calibrate(new CalibrationSettings { Pattern = CalibrationPattern.Nine, UseUserPositioningGuide = true });

                Assert.Equal(new Common.Settings.CalibrationSettings().UserPositioningGuideTimeout,
                    server.Service.CalibratedWith.UserPositioningGuideTimeout);
            }
        }
    }
}
