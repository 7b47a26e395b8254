using System;

namespace Tobii.QuavaRia.Utilities
{
    /// <summary>
    /// Raises an event for its owner: a handler that is null (no subscribers) is skipped.
    /// </summary>
    public class EventHelper
    {
        public void Fire(Delegate handler, object sender, EventArgs e)
        {
            if (handler != null)
            {
                handler.DynamicInvoke(sender, e);
            }
        }
    }
}
