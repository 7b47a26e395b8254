using System;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// A region was activated.
    /// </summary>
    public class ActivateEventArgs : EventArgs
    {
        public ActivateEventArgs(ActivationSource source)
        {
            Source = source;
        }

        public ActivationSource Source { get; private set; }
    }
}
