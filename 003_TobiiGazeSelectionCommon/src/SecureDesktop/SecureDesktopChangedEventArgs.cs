/*
 * Carries whether the secure desktop has just become active (true) or inactive (false).
 */
using System;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.SecureDesktop
{
    public class SecureDesktopChangedEventArgs : EventArgs
    {
        public SecureDesktopChangedEventArgs(bool isActive)
        {
            IsActive = isActive;
        }

        public bool IsActive { get; private set; }
    }
}
