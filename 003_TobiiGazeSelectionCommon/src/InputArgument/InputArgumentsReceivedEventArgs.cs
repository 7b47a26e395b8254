/*
 * Carries the lines received by InputArgumentsReader; the collection passed to the constructor is
 * stored as is, not copied.
 */
using System;
using System.Collections.Generic;

namespace Tobii.GazeSelection.Common.InputArgument
{
    public class InputArgumentsReceivedEventArgs : EventArgs
    {
        public InputArgumentsReceivedEventArgs(ICollection<string> args)
        {
            Args = args;
        }

        public ICollection<string> Args { get; private set; }
    }
}
