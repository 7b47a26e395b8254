using System;
using System.Linq;
using Tobii.EyeTracking.Utilities;
using Xunit;

namespace Tobii.EyeTracking.Tests
{
    public class CalibAreaTests
    {
        [Theory]
        [InlineData(0.6, 0.1, 0.3, 0.8)]
        [InlineData(0.5, 0.5, 0.4, 0.4)]
        public void AnAreaInTheRightOrBottomPartOfTheScreen_HoldsTheCalibrationPoints(double x, double y, double width, double height)
        {
            var points = new DranemexCalibArea(new Rect(x, y, width, height))
                .GetAdjustedPoints(new[] { new Point2D(0, 0), new Point2D(1, 1) }).ToList();

            Assert.Equal(new[] { x, Math.Round(x + width, 4) }, points.Select(p => p.X));
            Assert.Equal(new[] { y, Math.Round(y + height, 4) }, points.Select(p => p.Y));
        }
    }
}
