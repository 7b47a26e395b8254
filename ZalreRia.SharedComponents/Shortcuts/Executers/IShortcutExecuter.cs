namespace ZalreRia.SharedComponents.Shortcuts.Executers
{
    /// <summary>
    /// Runs the shortcuts of one kind; returns false for a shortcut it does not run or that failed.
    /// </summary>
    public interface IShortcutExecuter
    {
        bool Execute(IShortcut shortcut);
    }
}
