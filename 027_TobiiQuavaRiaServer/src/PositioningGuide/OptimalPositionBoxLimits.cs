namespace Tobii.QuavaRia.PositioningGuide
{
    /// <summary>
    /// The box in which the user is well placed: the track box less a padding (percent) on each
    /// side, between the Near and Far distances.
    /// </summary>
    public class OptimalPositionBoxLimits
    {
        private readonly double _left;
        private readonly double _right;
        private readonly double _top;
        private readonly double _bottom;

        public OptimalPositionBoxLimits(double leftPaddingPercentage, double rightPaddingPercentage, double topPaddingPercentage, double bottomPaddingPercentage)
        {
            _left = leftPaddingPercentage / 100;
            _right = 1 - rightPaddingPercentage / 100;
            _top = topPaddingPercentage / 100;
            _bottom = 1 - bottomPaddingPercentage / 100;
        }

        public double Near { get; set; }

        public double Far { get; set; }

        public bool Contains(NewDataEventArgs position)
        {
            return position.Valid
                && position.X >= _left && position.X <= _right
                && position.Y >= _top && position.Y <= _bottom
                && position.Distance >= Near && position.Distance <= Far;
        }
    }
}
