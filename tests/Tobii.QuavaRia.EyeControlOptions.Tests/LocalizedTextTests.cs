using Tobii.QuavaRia.EyeControlOptions.Utilities;
using Tobii.QuavaRia.Tests;
using Xunit;

namespace Tobii.QuavaRia.EyeControlOptions.Tests
{
    public class LocalizedTextTests
    {
        [Fact]
        public void EveryTextTheSettingsAppLooksUpIsInTheShippedTable()
        {
            var keys = LocalizedTextKeys.LookedUpIn("004_TobiiQuavaRiaEyeControlOptions");
            Assert.Contains("TrackStatus_Show", keys);

            // App loads the table by the settings app's version, which AssemblyInfo reads from its
            // own assembly.
            var version = new AssemblyInfo(typeof(AssemblyInfo).Assembly).AssemblyVersion;

            Assert.Empty(LocalizedTextKeys.MissingFromTable(keys, version));
        }
    }
}
