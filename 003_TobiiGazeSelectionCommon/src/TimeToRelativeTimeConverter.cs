/*
 * Records absolute timestamps and turns them into millisecond offsets from the first one recorded.
 * The offset list is built lazily on read and discarded by every add or clear, so a run of
 * additions costs a single rebuild at the next read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Converts timestamps to timestamps relative to the first added timestamp in milliseconds.
    /// </summary>
    public class TimeToRelativeTimeConverter
    {
        private readonly List<DateTime> _timestamps = new List<DateTime>();
        private readonly List<double> _relativeTimestamps = new List<double>();

        public IList<double> RelativeTimestamps
        {
            get
            {
                // An empty cache counts as stale; with no timestamps the loop does nothing and an
                // empty list comes back. The returned list is the cached instance, so later adds
                // or clears empty it under the caller.
                if (_relativeTimestamps.Count == 0)
                {
                    for (int i = 0; i < _timestamps.Count; i++)
                    {
                        DateTime timestamp = _timestamps[i];
                        // Out-of-order timestamps are only logged and still converted, which gives
                        // an offset smaller than the previous one, possibly negative.
                        if (i > 0 && timestamp < _timestamps[i - 1])
                        {
                            Log.Warn(string.Format(CultureInfo.InvariantCulture, "Datapoint should be added in chronological order. Timestamp for point {0} was before previous timestamp ({1}, {2}).", i, timestamp.ToString("HH:mm:ss fff", CultureInfo.InvariantCulture), _timestamps[i - 1].ToString("HH:mm:ss fff", CultureInfo.InvariantCulture)));
                        }
                        _relativeTimestamps.Add(ToRelativeTimestamp(timestamp));
                    }
                }
                return _relativeTimestamps;
            }
        }

        public void AddDataPoint(DateTime timestamp)
        {
            _timestamps.Add(timestamp);
            _relativeTimestamps.Clear();
        }

        public void ClearData()
        {
            _timestamps.Clear();
            _relativeTimestamps.Clear();
        }

        public double ToRelativeTimestamp(DateTime timestamp)
        {
            // Example: a point 1.25 s after the first yields 1250; with nothing recorded there is
            // no reference point, hence NaN.
            return _timestamps.Count == 0
                ? double.NaN
                : (timestamp - _timestamps[0]).TotalMilliseconds;
        }
    }
}
