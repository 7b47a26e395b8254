using System;

namespace Tobii.GazeSelection.Common
{
    public class StartedEventArgs : EventArgs
    {
    }
}
