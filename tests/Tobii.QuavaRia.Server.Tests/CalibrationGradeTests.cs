using System.Collections.Generic;
using System.Linq;
using Moq;
using Tobii.EyeTracking.Utilities;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Server.EyeTracking.CalibrationEvaluation;
using Xunit;

namespace Tobii.QuavaRia.Server.Tests
{
    public class CalibrationGradeTests
    {
        // A 400 x 300 mm screen; the evaluator's limits for this tracker are 12 and 24 mm.
        private static readonly CalibPlane Plane = new CalibPlane
            {
                LowerLeftX = -200, LowerLeftY = 0, UpperLeftX = -200, UpperLeftY = 300, UpperRightX = 200, UpperRightY = 300
            };

        private static readonly Point2D[] Targets = { new Point2D(0.1, 0.1), new Point2D(0.9, 0.1), new Point2D(0.5, 0.5), new Point2D(0.1, 0.9), new Point2D(0.9, 0.9) };

        /// <summary>
        /// Ten samples per target, offset to the right by the given fraction of the screen width
        /// (0.01 = 4 mm) for the target at the given index.
        /// </summary>
        private static IDictionary<Point2D, IList<Point2D>> Eye(int offTarget = -1, double offset = 0, int samples = 10)
        {
            return Targets.Select((t, i) => new { t, i }).ToDictionary(
                x => x.t,
                x => (IList<Point2D>)Enumerable.Range(0, x.i == offTarget ? samples : 10)
                    .Select(n => new Point2D(x.t.X + 0.003 + (x.i == offTarget ? offset : 0), x.t.Y - 0.002)).ToList());
        }

        private static int Grade(IDictionary<Point2D, IList<Point2D>> left, IDictionary<Point2D, IList<Point2D>> right)
        {
            var info = new EyeTrackerInfo { SerialNumber = "TT060-301-00000001" };
            return CalibResultDataEvaluator.Grade(left, right, Plane, info, new Mock<IErrorReportingService>().Object);
        }

        [Fact]
        public void Grade_IsSetByTheWorstPointOfTheWorseEye()
        {
            Assert.Equal(3, Grade(Eye(), Eye()));
            Assert.Equal(2, Grade(Eye(2, 0.04), Eye()));
            Assert.Equal(1, Grade(Eye(), Eye(4, 0.1)));
        }

        [Fact]
        public void TargetWithoutSamples_GradesTheCalibrationBad()
        {
            Assert.Equal(1, Grade(Eye(), Eye(0, 0, samples: 0)));
        }
    }
}
