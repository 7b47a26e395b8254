namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    /// <summary>
    /// A behaviour added to a docked window by its handler.
    /// </summary>
    public interface IDockWindowFeature
    {
        void AddFeatureToWindow(DockedWindow window);
    }
}
