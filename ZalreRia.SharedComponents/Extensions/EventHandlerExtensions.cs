using System;

namespace ZalreRia.SharedComponents.Extensions
{
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event if anyone is subscribed.
        /// </summary>
        public static void Raise(this EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }
}
