using Tobii.GazeSelection.Taskbar.Model;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    /// <summary>
    /// A page of the settings dialog: it loads its values from the settings model and saves them
    /// back.
    /// </summary>
    public interface ISettingsViewModel
    {
        void LoadSettings(ITaskbarSettingsModel model);
        void SaveSettings(ITaskbarSettingsModel model);
    }
}
