using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace Tobii.QuavaRia.Server.Tests
{
    public class EyeTrackingThemeTests
    {
        [Fact]
        public void TheEyeTrackingControlsThemeIsBuiltWhereWpfLooksForIt()
        {
            // ThemeInfo names the assembly itself, where WPF loads themes/generic.baml from.
            Assembly presentation = Assembly.Load("Tobii.EyeTracking.Presentation.Wpf");
            using (var reader = new ResourceReader(presentation.GetManifestResourceStream("Tobii.EyeTracking.Presentation.Wpf.g.resources")))
            {
                Assert.Contains("themes/generic.baml", reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
            }
        }
    }
}
