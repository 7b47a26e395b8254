namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;

    /// <summary>
    /// A native window whose messages are passed on through MessageReceived.
    /// </summary>
    public interface INativeMessageProvider
    {
        IntPtr NativeHandle { get; }

        event EventHandler<NativeMessageEventArgs> MessageReceived;
    }
}
