using System;
using System.Windows;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.TecSuiteInteraction
{
    /// <summary>
    /// <see cref="EventArgs"/> for closing of a TecSuite server.
    /// </summary>
    public class TecSuiteServerClosingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// <see cref="EventArgs"/> for raw gaze data.
    /// </summary>
    public class RawGazeCoordinateEventArgs : EventArgs
    {
        /// <summary>
        /// Screen gaze point reported by the server; the filter does not read it.
        /// </summary>
        public Point GazePosition { get; set; }
        /// <summary>
        /// Per-eye camera coordinates; these are the values the filter smooths and extrapolates.
        /// </summary>
        public Point CameraLeftEye { get; set; }
        public Point CameraRightEye { get; set; }
        public double DistanceLeftEye { get; set; }
        public double DistanceRightEye { get; set; }
        /// <summary>
        /// The filter only acts on values 0, 2 and 4; every other combination is treated as both
        /// eyes present.
        /// </summary>
        public EyeValidity ValidityLeftEye { get; set; }
        public EyeValidity ValidityRightEye { get; set; }
    }

    /// <summary>
    /// Mode of eye control interaction.
    /// </summary>
    public enum EyeControlInteractionMode
    {
        On,
        Off,
        Paused
    }

    /// <summary>
    /// Validity of tracked eye data.
    /// </summary>
    public enum EyeValidity
    {
        /// <summary>
        /// The eye can be tracked and the validity is high. 可检测出眼球位置，其质量有保障
        /// </summary>
        Validity0 = 0,

        /// <summary>
        /// The eye can be tracked, but the validity is low. 可检测出眼球位置，其质量无法保障
        /// </summary>
        Validity1 = 1,

        /// <summary>
        /// The eye can't be tracked. 无法检测出眼球位置
        /// </summary>
        Validity2 = 2,

        /// <summary>
        /// Validity level 3.
        /// </summary>
        Validity3 = 3,

        /// <summary>
        /// The eye can't be tracked at all. 无论如何都无法检测到眼球位置
        /// </summary>
        Validity4 = 4
    }

    /// <summary>
    /// Interface for interacting a TecSuite server.
    /// </summary>
    public interface ITecSuiteClient
    {
        /// <summary>
        /// Gets rawdata of a TecSuite server.
        /// </summary>
        event EventHandler<RawGazeCoordinateEventArgs> RawGazeData;

        /// <summary>
        /// Gets closing event of a TecSuite server.
        /// </summary>
        event EventHandler<TecSuiteServerClosingEventArgs> TecSuiteServerClosing;

        /// <summary>
        /// Gets a value indicating whether TecSuite is calibrating.
        /// </summary>
        bool IsCalibrating { get; }

        /// <summary>
        /// Gets a value indicating whether TecSuite eyetracking is enabled.
        /// </summary>
        EyeControlInteractionMode EyeControlInteractionMode { get; }

        /// <summary>
        /// Returns left eye tracking state.
        /// </summary>
        bool IsTrackingLeftEye { get; }

        /// <summary>
        /// Returns right eye tracking state.
        /// </summary>
        bool IsTrackingRightEye { get; }

        /// <summary>
        /// Gets a <see cref="IDisplayPlaneProvider"/> of a TecSuite server.
        /// </summary>
        IDisplayPlaneProvider CalibrationPlaneProvider { get; }

        /// <summary>
        /// Initializes a TecSuite server.
        /// </summary>
        /// <returns>If true succeeded in initializing a server, else false.</returns>
        bool TryInitializeTecClient();

        /// <summary>
        /// Closes a TecSuite server.
        /// </summary>
        void CloseTecClient();

        /// <summary>
        /// Starts calibration of a TecSuite server.
        /// </summary>
        void Calibrate();

        /// <summary>
        /// Stop interacting tecsuite.
        /// </summary>
        void BlockTecClientInteraction();

        /// <summary>
        /// Starts interacting TecSuite.
        /// </summary>
        void UnblockTecClientInteraction();
    }
}
