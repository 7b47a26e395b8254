using System;

namespace Tobii.GazeSelection.Common
{
    public class ElapsedEventArgs : EventArgs
    {
    }
}
