using System;
using System.Windows;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// One raw gaze sample: per eye its position before the camera, its validity code and its
    /// gaze point (relative screen coordinates).
    /// </summary>
    public class RawGazeDataEventArgs : EventArgs
    {
        public EyePosition CameraLeftEye { get; set; }
        public EyePosition CameraRightEye { get; set; }
        public EyeValidity ValidityLeftEye { get; set; }
        public EyeValidity ValidityRightEye { get; set; }
        public Point LeftEyeGazePosition { get; set; }
        public Point RightEyeGazePosition { get; set; }
        public Point AverageEyeGazePosition { get; set; }
    }
}
