/*
 * Exposes a native window handle and raises events for received messages.
 */
using System;

namespace ZalreRia.SharedComponents.Utilities
{
    public interface INativeMessageProvider
    {
        IntPtr NativeHandle { get; }
 
        event EventHandler<NativeMessageEventArgs> MessageReceived;
    }
}
