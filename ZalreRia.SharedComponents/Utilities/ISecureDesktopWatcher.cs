using System;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// Tells when a secure desktop (UAC prompt, lock or logon screen) takes the input and when
    /// the user's desktop has it again.
    /// </summary>
    public interface ISecureDesktopWatcher : IDisposable
    {
        event EventHandler SecureDesktopStarted;

        event EventHandler SecureDesktopStopped;
    }
}
