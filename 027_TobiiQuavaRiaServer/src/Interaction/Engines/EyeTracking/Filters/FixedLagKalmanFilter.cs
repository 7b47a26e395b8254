/*
 * Smooths a stream of 2D points with a scalar fixed-lag Kalman smoother that uses one gain for
 * both X and Y. The constructor squares the two standard deviations into process and measurement
 * variances and allocates Lag+1 state slots. Start fills every slot with one point. Each Update
 * then filters the new point into slot 0, shifts corrected older estimates into slots 1 to Lag,
 * and returns the estimate Lag samples back.
 */
using System;
using System.Windows;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    public class FixedLagKalmanFilter
    {
        private double q_k1;
        private double r_k;

        // a priori variables
        private double aprioP;
        private double aprioL;

        // a posteriori variables
        private double apostLi;
        private double apostPii;
        private double apostP0i;
        /// <summary>
        /// Slot k holds the estimate for the sample k steps before the newest, and apostXkk1 is the
        /// copy taken at the start of each Update.
        /// </summary>
        private double[][] apostX;
        private double[][] apostXkk1;
        private int _lag = 5;

        public FixedLagKalmanFilter(double defaultMeasurementStdDev, double defaultMicrosaccadeStdDev)
        {
            this.q_k1 = Math.Pow(defaultMicrosaccadeStdDev, 2);
            this.r_k = Math.Pow(defaultMeasurementStdDev, 2);
            this.aprioP = this.r_k;
            this.Initialize();
        }

        public int Lag
        {
            get
            {
                return _lag;
            }
            set
            {
                if (_lag != value)
                {
                    _lag = value;
                    // Reallocation sets every slot to zero while aprioP is kept, so Start must be
                    // called again or the output is pulled toward (0,0).
                    Initialize();
                }
            }
        }

        public Point Update(Point point)
        {
            for (int i = 0; i < _lag + 1; i++)
            {
                apostXkk1[i][0] = apostX[i][0];
                apostXkk1[i][1] = apostX[i][1];

            }

            // With standard deviations 1 and 0.5, r_k is 1 and q_k1 is 0.25, and P starts at 1, so
            // the first gain is 0.5 and the next P is 1*0.5+0.25=0.75.
            aprioL = aprioP / (aprioP + r_k);
            aprioP = aprioP * (1 - aprioL) + q_k1;

            apostX[0][0] = apostXkk1[0][0] + aprioL * (point.X - apostXkk1[0][0]);
            apostX[0][1] = apostXkk1[0][1] + aprioL * (point.Y - apostXkk1[0][1]);

            apostPii = apostP0i = aprioP;
            apostLi = aprioL;

            for (int k = 1; k < _lag + 1; k++)
            {

                apostLi = apostP0i / (aprioP + r_k);
                apostPii -= apostP0i * apostLi;
                apostP0i *= (1 - aprioL);

                // Every stage uses the same innovation, the new point minus the previous slot-0
                // estimate, scaled by a gain that shrinks with each stage.
                apostX[k][0] = apostXkk1[k - 1][0] + apostLi * (point.X - apostXkk1[0][0]);
                apostX[k][1] = apostXkk1[k - 1][1] + apostLi * (point.Y - apostXkk1[0][1]);
            }

            return new Point(apostX[_lag][0], apostX[_lag][1]);
        }

        public void Start(Point startingPoint)
        {
            for (int i = 0; i < _lag + 1; i++)
            {
                apostX[i][0] = startingPoint.X;
                apostX[i][1] = startingPoint.Y;
            }
        }

        private void Initialize()
        {
            apostX = new double[_lag + 1][];
            apostXkk1 = new double[_lag + 1][];

            for (int i = 0; i < _lag + 1; i++)
            {
                apostX[i] = new double[2];
                apostXkk1[i] = new double[2];
            }
        }
    }
}
