namespace ZalreRia.SharedComponents.Shortcuts
{
    /// <summary>
    /// One entry of the shortcuts panel. Static shortcuts stay in the panel's fixed row; running a
    /// shortcut that is not sticky closes the panel.
    /// </summary>
    public interface IShortcut
    {
        string Title { get; }

        bool IsEnabled { get; }

        bool IsStatic { get; }

        bool IsSticky { get; }
    }
}
