/*
 * Replaces the default cursor, reporting success as a bool, and restores it.
 */
using System;

namespace Tobii.GazeSelection.Common.Mouse
{
    public interface ITransparentCursor : IDisposable
    {
        bool OverrideDefaultCursor();
        void RestoreDefaultCursor();
    }
}
