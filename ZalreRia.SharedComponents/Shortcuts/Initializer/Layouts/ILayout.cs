using System.Collections.Generic;
using ZalreRia.SharedComponents.Shortcuts.Predefined;

namespace ZalreRia.SharedComponents.Shortcuts.Initializer.Layouts
{
    /// <summary>
    /// The panel's shortcuts: a grid (row, column; empty cells are null) and the static row.
    /// </summary>
    public interface ILayout
    {
        IShortcut[,] ShortcutsLayout { get; }

        List<PredefinedShortcut> StaticShortcutsLayout { get; set; }
    }
}
