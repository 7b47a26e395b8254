namespace Tobii.EyeTracking.IO
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Provides a wrapper for the calibration plot and for the raw calibration data.
    /// </summary>
    public class Calibration
    {
        // Raw calibration data
        private readonly byte[] _rawData;

        // Calibration plot
        private List<CalibrationPlotItem> _plot;

        /// <summary>
        /// Initializes a new instance of the <see cref="Calibration"/> class.
        /// </summary>
        /// <param name="rawData">The raw calibration data from Eye Tracking Core Software.</param>
        public Calibration(byte[] rawData)
        {
            _rawData = rawData;
        }

        /// <summary>
        /// Gets the raw calibration data. This data can be written to file and later be passed back in.
        /// </summary>
        public byte[] RawData
        {
            // Returns the array passed to the constructor, not a copy; changing its contents after
            // the plot is cached does not update the plot.
            get { return _rawData; }
        }

        /// <summary>
        /// Gets the plot computed from the calibration data. For a description of the plot, see the <see cref="CalibrationPlotItem"/> class.
        /// </summary>
        public IList<CalibrationPlotItem> Plot
        {
            get
            {
                // The plot is parsed on first access and then cached, so later reads return the
                // same list without reparsing.
                if (_plot == null)
                {
                    ExtractCalibrationPlot();
                }

                return _plot;
            }
        }

        private void ExtractCalibrationPlot()
        {
            using (var stream = new MemoryStream(_rawData))
            using (var reader = new BinaryReader(stream))
            {
                // Calibration plot is appended to the calibration file, so just skip the calibration data.
                int totalSizeToSkip = reader.ReadInt32();
                // The offset is relative to the position after the 4-byte length prefix, so the
                // plot count is read at byte 4 + totalSizeToSkip.
                stream.Seek(totalSizeToSkip, SeekOrigin.Current);

                uint calibrationPlotCount = reader.ReadUInt32();

                _plot = new List<CalibrationPlotItem>((int)calibrationPlotCount);
                for (int i = 0; i < calibrationPlotCount; i++)
                {
                    _plot.Add(ExtractPlotItem(reader));
                }
            }
        }

        /// <summary>
        /// Each item is ten 4-byte fields, 40 bytes, so three items take 120 bytes after the count.
        /// The reads must stay in this order.
        /// </summary>
        private static CalibrationPlotItem ExtractPlotItem(BinaryReader reader)
        {
            var plotItem = new CalibrationPlotItem();
            plotItem.TruePosition = new Point2D(reader.ReadSingle(), reader.ReadSingle());
            plotItem.LeftMapPosition = new Point2D(reader.ReadSingle(), reader.ReadSingle());
            plotItem.LeftStatus = reader.ReadInt32();
            // Read and discarded so the right-eye fields start at the correct offset.
            reader.ReadSingle();
            plotItem.RightMapPosition = new Point2D(reader.ReadSingle(), reader.ReadSingle());
            plotItem.RightStatus = reader.ReadInt32();
            reader.ReadSingle();

            return plotItem;
        }
    }
}
