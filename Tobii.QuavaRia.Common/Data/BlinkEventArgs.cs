using System;

namespace Tobii.QuavaRia.Common.Data
{
    /// <summary>
    /// Tells which eye(s) blinked.
    /// </summary>
    public class BlinkEventArgs : EventArgs
    {
        public BlinkEventArgs(Eye eye)
        {
            Eye = eye;
        }

        public Eye Eye { get; private set; }
    }
}
