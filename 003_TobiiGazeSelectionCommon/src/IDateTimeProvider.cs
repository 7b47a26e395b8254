using System;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// Interface wrapping the DateTime class.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// Implementations decide which clock supplies the current time.
        /// </summary>
        DateTime CurrentTime { get; }
    }
}
