using System;

namespace Tobii.EyeTracking.Utilities
{
    /// <summary>
    /// Raises events without the null check at every call site.
    /// </summary>
    public static class EventHelper
    {
        /// <summary>
        /// Raises the event if anyone is subscribed to it.
        /// </summary>
        public static void Fire<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs {
            if (handler != null) {
                handler(sender, e);
            }
        }
    }
}
