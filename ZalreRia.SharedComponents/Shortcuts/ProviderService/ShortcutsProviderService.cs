using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalreRia.SharedComponents.Shortcuts.ProviderService
{
    /// <summary>
    /// Holds the shortcuts in display order and tells when they change.
    /// </summary>
    public class ShortcutsProviderService
    {
        private readonly List<IShortcut> _shortcuts = new List<IShortcut>();

        public event EventHandler<ShortcutsChangedEventArgs<IShortcut>> Changed;

        public IEnumerable<IShortcut> GetAllShortcuts(Func<IShortcut, bool> filter)
        {
            return _shortcuts.Where(filter).ToList();
        }

        /// <summary>
        /// Replaces all shortcuts with the given ones.
        /// </summary>
        public void SetShortcuts(IEnumerable<IShortcut> shortcuts)
        {
            _shortcuts.Clear();
            _shortcuts.AddRange(shortcuts);

            var handler = Changed;
            if (handler != null)
            {
                handler(this, new ShortcutsChangedEventArgs<IShortcut>(_shortcuts.ToList()));
            }
        }
    }
}
