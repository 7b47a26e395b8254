/*
 * Zoom settings view model that adds no members; its empty constructor only runs the base one.
 */
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views.SampleData
{
    public class SampleSettingsViewModel : ZoomSettingsViewModel
    {
        public SampleSettingsViewModel()
        {
        }
    }
}
