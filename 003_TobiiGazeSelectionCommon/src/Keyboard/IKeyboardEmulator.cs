/*
 * Sends keystrokes as a string, as one KeyPress or as a sequence, with a settable asynchronous
 * flag.
 */
using System.Collections.Generic;

namespace Tobii.GazeSelection.Common.Keyboard
{
    public interface IKeyboardEmulator
    {
        bool AsynchronousInput { set; get; }

        void Send(string keys);
        void Send(IEnumerable<KeyPress> keys);
        void Send(KeyPress key);
    }
}
