namespace ZalreRia.SharedComponents.Shortcuts.Predefined
{
    /// <summary>
    /// An action the shortcuts panel knows by name (copy, paste, charms...).
    /// </summary>
    public interface IPredefinedAction
    {
        string Name { get; }
    }
}
