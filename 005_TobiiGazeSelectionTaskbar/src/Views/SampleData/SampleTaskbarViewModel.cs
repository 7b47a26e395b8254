/*
 * Sample taskbar view model with a single sample task page and sample eye-tracking status; its
 * next and previous page commands only show message boxes.
 */
using System.Windows;
using System.Windows.Threading;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views.SampleData
{
    public class SampleTaskbarViewModel : TaskbarViewModel
    {
        public SampleTaskbarViewModel()
        {
            // The display area provider is tied to the dispatcher of the thread that runs this
            // constructor and gets its screen from PrimaryScreenProvider.
            var sampleTaskPageViewModel = new SampleTaskPageViewModel(new DisplayAreaProvider(Dispatcher.CurrentDispatcher, new Common.DisplayAreaHandling.EyeTrackedScreen.PrimaryScreenProvider()));

            TaskPages.Add(sampleTaskPageViewModel);

            TrackStatus = new SampleTrackStatusControlViewModel();

        }

        /// <summary>
        /// Shows a message box instead of changing the page.
        /// </summary>
        protected override void NextCommandAction()
        {
            MessageBox.Show("Next page...");
        }

        protected override void PreviousCommandAction()
        {
            MessageBox.Show("Previous page...");
        }
    }
}
