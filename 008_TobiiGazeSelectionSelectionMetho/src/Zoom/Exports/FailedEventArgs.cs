namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
    using System;

    /// <summary>Data object for failed event.</summary>
    public class FailedEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance of the <see cref="FailedEventArgs"/> class.</summary>
        public FailedEventArgs()
        {
        }
    }
}
