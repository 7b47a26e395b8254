using System;
using System.Windows;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// Tells which screen the eye tracker is mounted on, and when it or its size changes.
    /// </summary>
    public interface IEyeTrackedScreenProvider
    {
        event EventHandler EyeTrackedScreenChanging;

        event EventHandler<ScreenChangedEventArgs> EyeTrackedScreenChanged;

        event EventHandler<DisplaySizeChangedEventArgs> DisplaySizeChanged;

        IScreen EyeTrackedScreen { get; }

        Size DisplaySize { get; }
    }
}
