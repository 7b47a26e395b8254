namespace ZalreRia.SharedComponents.Shortcuts.Predefined
{
    /// <summary>
    /// A shortcut that runs a predefined action.
    /// </summary>
    public class PredefinedShortcut : IShortcut
    {
        public PredefinedShortcut(IPredefinedAction action, string title, bool isEnabled, bool isStatic, bool isSticky)
        {
            Action = action;
            Title = title;
            IsEnabled = isEnabled;
            IsStatic = isStatic;
            IsSticky = isSticky;
        }

        public IPredefinedAction Action { get; private set; }

        public string Title { get; private set; }

        public bool IsEnabled { get; private set; }

        public bool IsStatic { get; private set; }

        public bool IsSticky { get; private set; }
    }
}
