namespace Tobii.QuavaRia.WindowsControl.Scroll
{
    /// <summary>
    /// The buttons of the scroll tool bar.
    /// </summary>
    public enum ToolBarAction
    {
        VerticalScroll,
        HorizontalScroll,
        Hide
    }
}
