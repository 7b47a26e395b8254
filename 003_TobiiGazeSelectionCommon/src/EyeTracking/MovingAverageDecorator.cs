/*
 * Smooths coordinates by averaging the last numberOfPointsToAverage samples from the wrapped
 * provider and publishing that average with the newest sample's timestamp.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class MovingAverageDecorator : CoordinateProviderDecorator
	{
		public MovingAverageDecorator(ICoordinateProvider decoratedProvider, int numberOfPointsToAverage) : base(decoratedProvider)
		{
			_numberOfPointsToAverage = numberOfPointsToAverage;
			_buffer = new Queue<DiuPoint>();
			// Starts from the wrapped provider's current coordinate, so LastCoordinate has a value
			// before the first new sample arrives.
			LastCoordinate = decoratedProvider.LastCoordinate;
		}

		protected override void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
		{
			TimestampedCoordinate filteredCoordinate = LastCoordinate;

			// If the lock cannot be taken within 1 ms, the sample is dropped and no event is
			// raised.
			if(false == _bufferLock.TryEnterWriteLock(1))
			{
				return;
			}
			try
			{
				_buffer.Enqueue(e.Coordinate);
				// The queue is trimmed to the newest numberOfPointsToAverage points; this must be
				// at least 1, because an empty buffer has no average.
				while(_buffer.Count > _numberOfPointsToAverage)
				{
					_buffer.Dequeue();
				}

				filteredCoordinate = new TimestampedCoordinate(GetAveragedCoordinate(_buffer), e.Timestamp);
			}
			finally
			{
				_bufferLock.ExitWriteLock();
			}

			// Published after the lock is released, so subscribers run without holding it.
			LastCoordinate = filteredCoordinate;
		}

		/// <summary>
		/// Calculates the average of the input filter buffer (parameter). Virtual to enable overriding algorithm.
		/// </summary>
		/// <returns>The center of the cursor that should be showed on the screen</returns>
		protected virtual DiuPoint GetAveragedCoordinate(IEnumerable<DiuPoint> buffer)
		{
			
			double avgX = buffer.Average(point => point.X);
			double avgY = buffer.Average(point => point.Y);

			return new DiuPoint(avgX, avgY);
		}

		private readonly int _numberOfPointsToAverage;
		private readonly ReaderWriterLockSlim _bufferLock = new ReaderWriterLockSlim();
		private readonly Queue<DiuPoint> _buffer;
	}
}
