namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// What Windows Control does at the gazed-at point: nothing (disabled), only move the
    /// cursor (None), or a single click, a double click or a drag.
    /// </summary>
    public enum ClickMethod
    {
        Disabled,
        None,
        Single,
        Double,
        Drag
    }
}
