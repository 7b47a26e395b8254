/*
 * Sample task page that adds four sample buttons to TaskButtons, after the base constructor has
 * received the display area provider.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views.SampleData
{
    public class SampleTaskPageViewModel : TaskPageViewModel
    {
        public SampleTaskPageViewModel(IDisplayAreaProvider displayAreaProvider)
            : base(displayAreaProvider)
        {
            // The initializer runs after the SampleTaskButtonViewModel constructor. For the first
            // button, Id stays "LeftClick" and PrimaryTaskName changes from "Primary task.." to
            // "LeftClickWorkflow". The secondary name, both action sets and the icon keep the
            // constructor defaults, and buttons are added in this order.
            TaskButtons.Add(new SampleTaskButtonViewModel
                                {
                                    Id = "LeftClick",
                                    PrimaryTaskName = "LeftClickWorkflow"
                                });
            TaskButtons.Add(new SampleTaskButtonViewModel
                                {
                                    Id = "RightClick",
                                    PrimaryTaskName = "RightClickWorkflow"
                                });
            TaskButtons.Add(new SampleTaskButtonViewModel
                                {
                                    Id = "DoubleClick",
                                    PrimaryTaskName = "DoubleClickWorkflow"
                                });
            TaskButtons.Add(new SampleTaskButtonViewModel
                                {
                                    Id = "MoveCursor",
                                    PrimaryTaskName = "MoveCursorWorkflow"
                                });
           
        }
    }
}
