// Stands in for the eye tracker's calibration: a least-squares affine map from where an eye is
// seen to look to where it was shown the calibration points.
using System;
using System.Collections.Generic;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class AffineMap
    {
        public static readonly AffineMap Identity = new AffineMap(new[] { 1.0, 0, 0, 0, 1.0, 0 });

        private readonly double[] _c;

        public AffineMap(double[] coefficients)
        {
            _c = coefficients;
        }

        public double[] Coefficients
        {
            get { return _c; }
        }

        public void Apply(double x, double y, out double mappedX, out double mappedY)
        {
            mappedX = _c[0] * x + _c[1] * y + _c[2];
            mappedY = _c[3] * x + _c[4] * y + _c[5];
        }

        /// <summary>
        /// Fits seen (x, y) to true (tx, ty); null when the points do not span the plane.
        /// </summary>
        public static AffineMap Fit(IList<double[]> seenAndTrue)
        {
            var m = new double[3, 3];
            var bx = new double[3];
            var by = new double[3];
            foreach (var p in seenAndTrue)
            {
                var row = new[] { p[0], p[1], 1.0 };
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        m[i, j] += row[i] * row[j];
                    }
                    bx[i] += row[i] * p[2];
                    by[i] += row[i] * p[3];
                }
            }
            double det = Det(m);
            if (Math.Abs(det) < 1e-9)
            {
                return null;
            }
            var cx = Solve(m, bx, det);
            var cy = Solve(m, by, det);
            return new AffineMap(new[] { cx[0], cx[1], cx[2], cy[0], cy[1], cy[2] });
        }

        private static double Det(double[,] a)
        {
            return a[0, 0] * (a[1, 1] * a[2, 2] - a[1, 2] * a[2, 1])
                 - a[0, 1] * (a[1, 0] * a[2, 2] - a[1, 2] * a[2, 0])
                 + a[0, 2] * (a[1, 0] * a[2, 1] - a[1, 1] * a[2, 0]);
        }

        // Cramer's rule.
        private static double[] Solve(double[,] a, double[] b, double det)
        {
            var result = new double[3];
            for (int k = 0; k < 3; k++)
            {
                var ak = (double[,])a.Clone();
                for (int i = 0; i < 3; i++)
                {
                    ak[i, k] = b[i];
                }
                result[k] = Det(ak) / det;
            }
            return result;
        }
    }
}
