using System.Windows.Input;

namespace ZalreRia.SharedComponents.Shortcuts.Executers.Key
{
    /// <summary>
    /// A shortcut that presses a key combination, e.g. Ctrl+S.
    /// </summary>
    public class KeyShortcut : IShortcut
    {
        public KeyShortcut(string title, params System.Windows.Input.Key[] keys)
        {
            Title = title;
            Keys = keys;
            IsEnabled = true;
        }

        public System.Windows.Input.Key[] Keys { get; private set; }

        public string Title { get; private set; }

        public bool IsEnabled { get; set; }

        public bool IsStatic { get; set; }

        public bool IsSticky { get; set; }
    }
}
