using System;

namespace Tobii.GazeSelection.Common
{
    public class RefreshedEventArgs : EventArgs
    {
    }
}
