using System;

namespace Tobii.QuavaRia.Client.Interaction
{
    /// <summary>
    /// Focus came to a region or left it.
    /// </summary>
    public class RegionFocusEventArgs : EventArgs
    {
    }
}
