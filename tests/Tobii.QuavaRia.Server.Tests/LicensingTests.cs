using System;
using Moq;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Licensing;
using Xunit;
using ZalreRia.SharedComponents.Licensing;

namespace Tobii.QuavaRia.Server.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void Strategy_OnTheRefusingLicenceServer_RequestsALicenceAtStartAndOnEachConnection()
        {
            var eyeTracker = new Mock<IEyeTrackerManager>();
            eyeTracker.SetupGet(m => m.EyeTrackerSerialNumber).Returns("TT060-301-00000001");
            var requests = 0;
            LicenseRequestedEventArgs last = null;
            using (var manager = new GazeInteractionLicensingManager())
            using (var strategy = new GazeInteractionLicensingStrategy(manager, eyeTracker.Object))
            {
                strategy.LicenseRequested += (s, e) => { requests++; last = e; };

                strategy.CheckConditions();
                Assert.True(last.RequestLicense);
                Assert.Contains("TT060-301-00000001", last.Reason);

                last = null;
                eyeTracker.Raise(m => m.ConnectionStateChanged += null, EventArgs.Empty);
                Assert.Equal(2, requests);
                Assert.True(last.RequestLicense);
            }
        }
    }
}
