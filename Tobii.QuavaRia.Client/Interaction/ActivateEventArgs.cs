using System;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// A region was activated.
    /// </summary>
    public class ActivateEventArgs : EventArgs
    {
    }
}
