namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// The straight line y = Slope * x + Intercept.
    /// </summary>
    public class Line
    {
        public Line(double slope, double intercept)
        {
            Slope = slope;
            Intercept = intercept;
        }

        public double Slope { get; private set; }

        public double Intercept { get; private set; }

        public double GetValue(double x)
        {
            return Slope * x + Intercept;
        }
    }
}
