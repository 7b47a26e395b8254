/*
 * Event arguments that carry one EyeTrackerInfo to event handlers.
 */
using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class EyeTrackerInfoEventArgs : EventArgs
    {
        public EyeTrackerInfoEventArgs(EyeTrackerInfo info)
        {
            Info = info;
        }

        /// <summary>
        /// Only the constructor sets this; a null info is stored unchanged.
        /// </summary>
        public EyeTrackerInfo Info { get; private set; }
    }
}
