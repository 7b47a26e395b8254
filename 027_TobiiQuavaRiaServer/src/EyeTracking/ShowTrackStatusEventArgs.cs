/*
 * Event data carrying the track status settings to show; the public setter lets a handler replace
 * them.
 */
using System;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class ShowTrackStatusEventArgs : EventArgs
    {
        public ShowTrackStatusEventArgs(TrackStatusSettings settings)
        {
            this.Settings = settings;
        }

        public TrackStatusSettings Settings { get; set; }
    }
}
