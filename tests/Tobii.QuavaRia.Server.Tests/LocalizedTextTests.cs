using Tobii.QuavaRia.PlatformServices.PlatformInfo;
using Tobii.QuavaRia.Tests;
using Xunit;

namespace Tobii.QuavaRia.Server.Tests
{
    public class LocalizedTextTests
    {
        [Fact]
        public void EveryTextTheServerAndTheWindowsItShowsLookUpIsInTheShippedTable()
        {
            // The server shows the windows control (026) and the eye-tracking windows (022) too.
            var keys = LocalizedTextKeys.LookedUpIn("027_TobiiQuavaRiaServer", "026_TobiiQuavaRiaWindowsControl", "022_TobiiEyeTrackingPresentationWpf");
            Assert.Contains("Notification_EyeTrackerConnectFailed", keys);

            // TecServerContext loads the table by the server assembly's version.
            var version = new AssemblyInfo(typeof(Startup).Assembly).AssemblyVersion;

            Assert.Empty(LocalizedTextKeys.MissingFromTable(keys, version));
        }
    }
}
