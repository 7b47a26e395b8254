/*
 * Event data carrying the activated shortcut; the Shortcut property is set once in the
 * constructor, and null is not rejected.
 */
using System;
using ZalreRia.SharedComponents.Shortcuts;

namespace Tobii.GazeSelection.Tasks.Shortcuts.Model
{
    public class ShortcutActivatedEventArgs : EventArgs
    {
        public ShortcutActivatedEventArgs(IShortcut shortcut)
        {
            Shortcut = shortcut;
        }

        
        public IShortcut Shortcut { get; private set; }
    }
}
