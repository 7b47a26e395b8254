/*
 * Disposable source of an event raised when the secure desktop changes.
 */
using System;

namespace Tobii.GazeSelection.Common.SecureDesktop
{
    public interface ISecureDesktopWrapper : IDisposable
    {
        event EventHandler<SecureDesktopChangedEventArgs> SecureDesktopChanged;
    }
}
