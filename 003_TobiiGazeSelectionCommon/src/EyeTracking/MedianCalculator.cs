using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class MedianCalculator
	{
		public double TimeWindowInMilliseconds
		{
			get { return _timeWindow.TotalMilliseconds; }
			set { _timeWindow = TimeSpan.FromMilliseconds(value); }
		}

		/// <summary>
		/// This is a rather inefficient implementation that assumes an equidistant time series ie. the data series has equally many samples for every time window,
		/// although these samples may be at different points in time between the twos time windows.
		/// </summary>
		public MedianCalculator(TimeSpan timeWindow)
		{
			_timeWindow = timeWindow;
			var weakSelf = new WeakReference(this);
			EventHandler handler = null;
			handler = (sender, eventArgs) =>
			{
				var self = weakSelf.Target as MedianCalculator;
				if (self == null)
				{
					SystemEvents.TimeChanged -= handler;
				}
				else
				{
					self.SystemEventsOnTimeChanged(sender, eventArgs);
				}
			};
			SystemEvents.TimeChanged += handler;
		}

		public double Calculate(double newValue, double timestampMilliseconds)
		{
			lock (_lockObject)
			{
				// Binary search for the index where the new value should be inserted for preserving the correct order.
				int indexBinary = SearchCollection.BinarySearch(newValue);
				if (indexBinary < 0)
				{
					// Calculate the two's complement for finding the index where to insert the value.
					indexBinary = ~indexBinary;
				}
				SearchCollection.Insert(indexBinary, newValue);

				// Add the data timestamp to another ordered list.
				var timestampPair = new Tuple<double, double>(timestampMilliseconds, newValue);
				TimestampCollection.Add(timestampPair);

				// Filter the data outside the timewindow
				for (int i = 0; i < TimestampCollection.Count; i--, i++)
				{
					double timestampDelta = timestampMilliseconds - TimestampCollection[i].Item1;
					if (timestampDelta <= TimeWindowInMilliseconds)
					{
						break;
					}

					// We must be able to find the value now, as we earlier have inserted it.
					var valueToRemove = TimestampCollection[i].Item2;
					int indexToRemove = SearchCollection.BinarySearch(valueToRemove);

					// Remove data outside the timewindow.
					SearchCollection.RemoveAt(indexToRemove);
					TimestampCollection.RemoveAt(i);
				}

				// Calculate the median index value.
				var i1 = (int)Math.Ceiling(SearchCollection.Count / 2d) - 1;

				// if the list is odd then theValue will be in the center, the median
				return SearchCollection[i1];
			}
		}

		/// <summary>
		/// When the system time changes we delete all old data that is not valid anymore.
		/// </summary>
		/// <param name="sender">Ignored</param>
		/// <param name="eventArgs">Ignored</param>
		private void SystemEventsOnTimeChanged(object sender, EventArgs eventArgs)
		{
			lock (_lockObject)
			{
				SearchCollection.Clear();
				TimestampCollection.Clear();
			}
		}

		private TimeSpan _timeWindow;
		private readonly List<double> SearchCollection = new List<double>();
		private readonly List<Tuple<double, double>> TimestampCollection = new List<Tuple<double, double>>();
		private readonly Object _lockObject = new Object();
	}
}
