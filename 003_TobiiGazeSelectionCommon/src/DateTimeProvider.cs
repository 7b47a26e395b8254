using System;

namespace Tobii.GazeSelection.Common
{
    public class DateTimeProvider : IDateTimeProvider
    {
        /// <summary>
        /// Gets the current time
        /// </summary>
        /// <returns>The current DateTime</returns>
        public DateTime CurrentTime
        {
            // This is UTC, so differences between readings are not shifted by daylight-saving
            // changes.
            get { return DateTime.UtcNow; }
        }
    }
}
