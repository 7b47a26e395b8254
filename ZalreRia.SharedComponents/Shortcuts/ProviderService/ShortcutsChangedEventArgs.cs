using System;
using System.Collections.Generic;

namespace ZalreRia.SharedComponents.Shortcuts.ProviderService
{
    public class ShortcutsChangedEventArgs<T> : EventArgs
    {
        public ShortcutsChangedEventArgs(IEnumerable<T> shortcuts)
        {
            Shortcuts = shortcuts;
        }

        public IEnumerable<T> Shortcuts { get; private set; }
    }
}
