namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System;
    using System.Windows;
    using Tobii.GazeSelection.Common.EyeTracking;

    /// <summary>Plays gaze samples, as the eye tracking client delivers them, to its listeners.</summary>
    public class GazeSequence : IGazeDataProvider
    {
        public event EventHandler<GazeDataChangedEventArgs> GazeDataChanged;

        public DateTime Time { get; set; } = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>Samples at the normalized point, one every 30 ms, for the given time.</summary>
        public void Look(double x, double y, int milliseconds, double jitter = 0, bool eyesFound = true)
        {
            var random = new Random(1);
            for (var elapsed = 0; elapsed < milliseconds; elapsed += 30)
            {
                var point = new Point(x + jitter * (random.NextDouble() - 0.5), y + jitter * (random.NextDouble() - 0.5));
                GazeDataChanged?.Invoke(this, new GazeDataChangedEventArgs(point, eyesFound, eyesFound, new Point(), new Point(), 650, 650, Time, false));
                Time = Time.AddMilliseconds(30);
            }
        }

        public void Dispose()
        {
        }
    }
}
