using System.Collections.Generic;
using ZalreRia.SharedComponents.Shortcuts.Predefined;

namespace ZalreRia.SharedComponents.Shortcuts.Initializer.Layouts
{
    /// <summary>
    /// A three by three grid filled row by row with the given actions, titled from the titles.
    /// </summary>
    public abstract class LayoutBase : ILayout
    {
        private const int Rows = 3;
        private const int Columns = 3;

        protected LayoutBase(IDictionary<IPredefinedAction, string> titles, params IPredefinedAction[] actions)
        {
            ShortcutsLayout = new IShortcut[Rows, Columns];
            StaticShortcutsLayout = new List<PredefinedShortcut>();

            for (int i = 0; i < actions.Length; i++)
            {
                string title;
                titles.TryGetValue(actions[i], out title);

                ShortcutsLayout[i / Columns, i % Columns] = new PredefinedShortcut(actions[i], title, true, false, false);
            }
        }

        public IShortcut[,] ShortcutsLayout { get; private set; }

        public List<PredefinedShortcut> StaticShortcutsLayout { get; set; }
    }
}
