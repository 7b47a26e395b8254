using Tobii.GazeSelection.Common.Settings;
using Xunit;
using ZalreRia.SharedComponents.Localization;

namespace Tobii.GazeSelection.Common.Tests
{
    public class LocalizedTextTests
    {
        [Fact]
        public void TheCommonAssemblyThatAppGivesTheResourceManagerHoldsTheProgramsTexts()
        {
            using (var resources = new LocalizedResourceManager())
            {
                resources.SetSourceAssembly(typeof(SettingsStore).Assembly);

                Assert.Equal("Shortcuts", resources.GetTranslation("Shortcuts.Header"));
            }
        }
    }
}
