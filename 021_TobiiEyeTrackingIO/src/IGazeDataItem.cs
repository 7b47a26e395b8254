namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// A single sample of gaze data.
    /// </summary>
    public interface IGazeDataItem
    {
        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        long Timestamp { get; }

        /// <summary>
        /// Gets the 3D position of the left eye.
        /// </summary>
        Point3D LeftEyePosition3D { get; }

        /// <summary>
        /// Gets the 3D position of the right eye.
        /// </summary>
        Point3D RightEyePosition3D { get; }

        /// <summary>
        /// Gets the validity code of the left eye.
        /// </summary>
        int LeftValidity { get; }

        /// <summary>
        /// Gets the validity code of the right eye.
        /// </summary>
        int RightValidity { get; }

        /// <summary>
        /// Gets the relative 3D position of the left eye.
        /// </summary>
        Point3D LeftEyePosition3DRelative { get; }

        /// <summary>
        /// Gets the relative 3D position of the right eye.
        /// </summary>
        Point3D RightEyePosition3DRelative { get; }

        /// <summary>
        /// Gets the 3D gaze point of the left eye.
        /// </summary>
        Point3D LeftGazePoint3D { get; }

        /// <summary>
        /// Gets the 3D gaze point of the right eye.
        /// </summary>
        Point3D RightGazePoint3D { get; }

        /// <summary>
        /// Gets the 2D gaze point of the left eye.
        /// </summary>
        Point2D LeftGazePoint2D { get; }

        /// <summary>
        /// Gets the 2D gaze point of the right eye.
        /// </summary>
        Point2D RightGazePoint2D { get; }

        /// <summary>
        /// Gets the diameter of the left pupil.
        /// </summary>
        float LeftPupilDiameter { get; }

        /// <summary>
        /// Gets the diameter of the right pupil.
        /// </summary>
        float RightPupilDiameter { get; }

        /// <summary>
        /// Tries to get the specified extension value.
        /// </summary>
        /// <param name="id">The identifier of the extension value.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the extension value was found; otherwise, <c>false</c>.</returns>
        bool TryGetExtensionValue(IntegerExtensionValue id, out int value);
    }
}
