using System.Drawing;

namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// A display, in physical pixels.
    /// </summary>
    public interface IScreen
    {
        Rectangle Bounds { get; }

        Rectangle WorkingArea { get; }

        string DeviceName { get; }
    }
}
