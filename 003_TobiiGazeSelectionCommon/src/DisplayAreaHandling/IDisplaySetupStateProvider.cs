/*
 * Disposable source of whether display setup is in progress, with an event when that changes.
 */
using System;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public interface IDisplaySetupStateProvider : IDisposable
    {
        event EventHandler<DisplaySetupStateChangedEventArgs> DisplaySetupStateChanged;

        bool IsDisplaySetupInProgress { get; }
    }
}
