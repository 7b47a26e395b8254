using System.Collections.Generic;
using System.Linq;
using ZalreRia.SharedComponents.Shortcuts.Initializer.Layouts;
using ZalreRia.SharedComponents.Shortcuts.ProviderService;

namespace ZalreRia.SharedComponents.Shortcuts.Initializer
{
    /// <summary>
    /// Fills the provider service from a layout: the grid row by row, then the static row.
    /// </summary>
    public class ShortcutsInitializer
    {
        private readonly ShortcutsProviderService _providerService;

        public ShortcutsInitializer(ShortcutsProviderService providerService)
        {
            _providerService = providerService;
        }

        public void Initialize(ILayout layout)
        {
            var shortcuts = new List<IShortcut>();
            for (int row = 0; row < layout.ShortcutsLayout.GetLength(0); row++)
            {
                for (int column = 0; column < layout.ShortcutsLayout.GetLength(1); column++)
                {
                    if (layout.ShortcutsLayout[row, column] != null)
                    {
                        shortcuts.Add(layout.ShortcutsLayout[row, column]);
                    }
                }
            }

            if (layout.StaticShortcutsLayout != null)
            {
                shortcuts.AddRange(layout.StaticShortcutsLayout.Cast<IShortcut>());
            }

            _providerService.SetShortcuts(shortcuts);
        }
    }
}
