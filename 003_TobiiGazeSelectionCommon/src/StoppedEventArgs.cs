using System;

namespace Tobii.GazeSelection.Common
{
    public class StoppedEventArgs : EventArgs
    {
    }
}
