using System;

namespace Tobii.QuavaRia.Server.Input
{
    /// <summary>
    /// The keyboard as the server sees it: when it was last used.
    /// </summary>
    public interface IKeyboardDevice
    {
        DateTime LastActivityTime { get; }
    }
}
