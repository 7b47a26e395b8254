using System.Collections.Generic;
using System.Linq;
using ZalreRia.SharedComponents.Shortcuts.Executers;
using ZalreRia.SharedComponents.Shortcuts.ProviderService;

namespace ZalreRia.SharedComponents.Shortcuts
{
    /// <summary>
    /// Holds the shortcuts and runs one through the first executer that takes it.
    /// </summary>
    public class ShortcutsInteractionManager
    {
        private readonly List<IShortcutExecuter> _executers;

        public ShortcutsInteractionManager(params IShortcutExecuter[] executers)
        {
            _executers = executers.ToList();
            ShortcutsProviderService = new ShortcutsProviderService();
        }

        public ShortcutsProviderService ShortcutsProviderService { get; private set; }

        public bool Execute(IShortcut shortcut)
        {
            return _executers.Any(executer => executer.Execute(shortcut));
        }
    }
}
