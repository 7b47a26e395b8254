using System;

namespace Tobii.GazeSelection.Common
{
    public interface INativeMessageProvider
    {
        /// <summary>
        /// Window handle whose messages are reported through MessageReceived.
        /// </summary>
        IntPtr NativeHandle { get; }
 
        event EventHandler<NativeMessageEventArgs> MessageReceived;
    }
}
