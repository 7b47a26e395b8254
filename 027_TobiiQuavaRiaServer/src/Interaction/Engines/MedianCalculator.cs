/*
 * Returns a running median of values inside a sliding time window. Samples are kept in a list
 * sorted by value, so no sort is needed on each call. Each Calculate call drops samples that are
 * too old relative to the new timestamp, puts the new value in its sorted place and returns the
 * lower middle element, all under one lock.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Tobii.QuavaRia.Server.Interaction.Engines
{
    public class MedianCalculator
    {
        /// <summary>
        /// Each entry is (value, timestamp in ms), sorted by value in ascending order.
        /// </summary>
        private readonly List<Tuple<double, double>> _orderedDataHistory = new List<Tuple<double, double>>();
        private readonly object _lockObject = new object();
        private TimeSpan _timeWindow;

        public MedianCalculator(TimeSpan timeWindow)
        {
            this._timeWindow = timeWindow;
        }

        public double TimeWindowInMilliseconds
        {
            get
            {
                return _timeWindow.TotalMilliseconds;
            }
            set
            {
                _timeWindow = TimeSpan.FromMilliseconds(value);
            }
        }

        public double Calculate(double newValue, double timestampMilliseconds)
        {
            double retVal;
            lock (_lockObject)
            {
                bool appended = true;
                for (int i = 0; i < _orderedDataHistory.Count; i++)
                {
                    // Age is measured from the incoming timestamp, and a sample exactly one window
                    // old is kept; i-- revisits the slot that the removal shifted.
                    if (timestampMilliseconds - _orderedDataHistory[i].Item2 > TimeWindowInMilliseconds)
                    {
                        _orderedDataHistory.RemoveAt(i);
                        i--;
                    }
                    else if (appended && _orderedDataHistory[i].Item1 > newValue)
                    {
                        // Goes before the first larger value, so equal values land after existing
                        // ones.
                        _orderedDataHistory.Insert(i, new Tuple<double, double>(newValue, timestampMilliseconds));
                        appended = false;
                    }
                }
                if (appended)
                {
                    _orderedDataHistory.Add(new Tuple<double, double>(newValue, timestampMilliseconds));
                }
                // Lower median: 3 or 4 entries give index 1 and 5 give 2; the list is never empty
                // because the new value was just added.
                int index = (int)Math.Ceiling(_orderedDataHistory.Count / 2.0) - 1;
                retVal = _orderedDataHistory[index].Item1;
            }
            return retVal;
        }
    }
}
