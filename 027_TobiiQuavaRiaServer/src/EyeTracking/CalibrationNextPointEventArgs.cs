/*
 * Event data carrying one TimestampedPoint, which, unlike in the sibling event types, stays
 * settable after construction.
 */
using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class CalibrationNextPointEventArgs : EventArgs
    {
        public TimestampedPoint NextPoint { get; set; }
        public CalibrationNextPointEventArgs(TimestampedPoint nextPoint)
        {
            NextPoint = nextPoint;
        }
    }
}
