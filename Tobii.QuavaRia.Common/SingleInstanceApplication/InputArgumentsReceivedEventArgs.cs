using System;
using System.Collections.Generic;

namespace Tobii.QuavaRia.Common.SingleInstanceApplication
{
    /// <summary>
    /// The arguments a later start of the application handed on.
    /// </summary>
    public class InputArgumentsReceivedEventArgs : EventArgs
    {
        public InputArgumentsReceivedEventArgs(ICollection<string> args)
        {
            Args = args;
        }

        public ICollection<string> Args { get; private set; }
    }
}
