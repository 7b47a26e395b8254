using System;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceContracts;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// Raw gaze data from the server. The server sends it only while a handler is attached.
    /// </summary>
    public static class Gaze
    {
        private static EventHandler<RawGazeDataEventArgs> _rawGazeData;

        public static event EventHandler<RawGazeDataEventArgs> RawGazeData
        {
            add
            {
                bool first = _rawGazeData == null;
                _rawGazeData += value;
                if (first)
                {
                    TecClient.Subscribe(EyeControlServiceEventId.RawGaze);
                }
            }
            remove
            {
                _rawGazeData -= value;
                if (_rawGazeData == null)
                {
                    TecClient.Unsubscribe(EyeControlServiceEventId.RawGaze);
                }
            }
        }

        /// <summary>
        /// The server's sample in the client's form. The server sends one gaze point for both
        /// eyes; an eye it does not track is reported as not found.
        /// </summary>
        internal static RawGazeDataEventArgs FromServer(RawGazeDataItem item)
        {
            bool left = item.TrackedEye == Common.Data.Eye.Left || item.TrackedEye == Common.Data.Eye.Both;
            bool right = item.TrackedEye == Common.Data.Eye.Right || item.TrackedEye == Common.Data.Eye.Both;
            return new RawGazeDataEventArgs
            {
                CameraLeftEye = new EyePosition { X = item.CameraLeftEye.X, Y = item.CameraLeftEye.Y, Distance = item.DistanceLeftEye },
                CameraRightEye = new EyePosition { X = item.CameraRightEye.X, Y = item.CameraRightEye.Y, Distance = item.DistanceRightEye },
                ValidityLeftEye = left ? EyeValidity.ValidityValid : EyeValidity.ValidityInvalidNotFound,
                ValidityRightEye = right ? EyeValidity.ValidityValid : EyeValidity.ValidityInvalidNotFound,
                LeftEyeGazePosition = item.ScreenGazePoint,
                RightEyeGazePosition = item.ScreenGazePoint,
                AverageEyeGazePosition = item.ScreenGazePoint
            };
        }

        internal static void OnRawGazeData(RawGazeDataEventArgs e)
        {
            var handler = _rawGazeData;
            if (handler != null)
            {
                handler(null, e);
            }
        }
    }
}
