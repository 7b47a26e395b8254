/*
 * Screens gaze samples before later stages and forwards the accepted ones with this filter as
 * sender. A sample whose timestamp is not greater than the last accepted one is dropped. The tenth
 * such sample in a row is accepted and becomes the new reference, so the stream recovers after the
 * clock steps back.
 */
using System;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Filters;

namespace Tobii.QuavaRia.Server.Interaction.Engines.EyeTracking.Filters
{
    // It removes any invalid frames and also frames that have non-increasing timestamps.

    internal class FilterGToGBadGazeDataRemover : IInteractionFilter, IGazeDataFilter, IGazeDataProvider
    {
        private IGazeDataProvider _gazeDataProvider;
        private ulong _previousTimeStamp;
        private int _badTimeStampCount;

        public void NewGazeData(object sender, Tobii.QuavaRia.Common.Data.GazeDataEventArgs e)
        {
            if (e.Data.Timestamp <= _previousTimeStamp)
            {
                _badTimeStampCount++;
                // Example: after 1000, nine samples stamped 500 are dropped and the tenth is kept,
                // resetting the reference to 500 and the count to 0; the initial reference of 0
                // also rejects a first sample stamped 0.
                if (_badTimeStampCount < 10)
                {
                    return;
                }
            }
            // The reference advances before the tracked-eye check, so samples with no tracked eye
            // still move it forward.
            _previousTimeStamp = e.Data.Timestamp;
            _badTimeStampCount = 0;

            const Tobii.QuavaRia.Common.Data.Eye noEyeTracking = Tobii.QuavaRia.Common.Data.Eye.Unknown;
            if (e.Data.TrackedEye != noEyeTracking)
            {
                OnGazeDataReceived(e);
            }
        }

        private void OnGazeDataReceived(Tobii.QuavaRia.Common.Data.GazeDataEventArgs e)
        {
            if (GazeDataReceived != null)
            {
                GazeDataReceived(this, e);
            }
        }

        public IGazeDataProvider GazeDataProvider
        {
            set
            {
                if (_gazeDataProvider != null)
                {
                    _gazeDataProvider.GazeDataReceived -= NewGazeData;
                }
                _gazeDataProvider = value;
                if (_gazeDataProvider != null)
                {
                    _gazeDataProvider.GazeDataReceived += NewGazeData;
                }
            }
        }

        public event EventHandler<Tobii.QuavaRia.Common.Data.GazeDataEventArgs> GazeDataReceived;
    }
}
