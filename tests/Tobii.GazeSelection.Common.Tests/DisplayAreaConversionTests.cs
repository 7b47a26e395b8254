using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Xunit;

namespace Tobii.GazeSelection.Common.Tests
{
    public class DisplayAreaConversionTests
    {
        [Theory]
        [InlineData(96, 1920, 1080, 1920, 1080)]
        [InlineData(144, 2880, 1620, 1920, 1080)]
        [InlineData(120, 1600, 900, 1280, 720)]
        public void ScreenSizeConvertsBetweenPixelsAndDiuAtTheScreensDpi(int dpi, int pixelWidth, int pixelHeight, double diuWidth, double diuHeight)
        {
            var diuSize = new PixelSize(pixelWidth, pixelHeight, new FixedDpi(dpi)).ToDiuSize();
            Assert.Equal(new DiuSize(diuWidth, diuHeight), diuSize);

            var pixelSize = diuSize.ToPixelSize(new FixedDpi(dpi));
            Assert.Equal(pixelWidth, pixelSize.Width);
            Assert.Equal(pixelHeight, pixelSize.Height);
        }

        [Fact]
        public void ARectContainsItsEdgesOnlyWithBorders()
        {
            var rect = new DiuRect(10, 20, 100, 50);
            var edge = new ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint(110, 40);

            Assert.True(rect.Contains(new ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint(60, 45)));
            Assert.False(rect.Contains(edge));
            Assert.True(rect.ContainsWithBorders(edge));
            Assert.Equal(new System.Windows.Rect(10, 20, 100, 50), rect.ToRect());
        }
    }
}
