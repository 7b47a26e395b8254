/*
 * Sample task button that sets a fixed id, names, actions and icon, and that shows message boxes
 * instead of running the enter and leave actions.
 */
using System.Windows;
using Tobii.GazeSelection.Taskbar.Model;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views.SampleData
{
    public class SampleTaskButtonViewModel : TaskButtonViewModel
    {
        public SampleTaskButtonViewModel()
        {
            // Object initializers such as those in SampleTaskPageViewModel run after this
            // constructor and overwrite these values.
            Id = "LeftClick";
            PrimaryTaskName = "Primary task..";
            SecondaryTaskName = "Secondary task..";
            PrimaryTaskActions = TaskActions.Select;
            SecondaryTaskActions = TaskActions.Select;
            Icon = new TaskIconViewModel("SampleIcon");
        }

        /// <summary>
        /// A message box stands in for the leave and enter coordination.
        /// </summary>
        protected override void CoordinateLeaveAction()
        {
            MessageBox.Show("Leaving task.");
        }

        protected override void CoordinateEnterAction()
        {
            MessageBox.Show("Entering task.");
        }
    }
}
