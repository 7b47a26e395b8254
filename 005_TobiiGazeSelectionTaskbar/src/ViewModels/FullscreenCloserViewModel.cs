/*
 * Holds a close command supplied by the caller, for a fullscreen view to bind to; the model has no
 * other state.
 */
using System.Windows.Input;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    public class FullscreenCloserViewModel : ViewModelBase
    {
        public FullscreenCloserViewModel(ICommand closerCommand)
        {
            CloseCommand = closerCommand;
        }

        public ICommand CloseCommand { get; private set; }
    }
}
