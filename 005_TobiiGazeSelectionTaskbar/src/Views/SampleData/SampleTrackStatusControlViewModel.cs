/*
 * Sample track status with fixed eye positions, both at y 10 and 15 apart on x.
 */
using System.Windows;
using Tobii.GazeSelection.Taskbar.ViewModels;

namespace Tobii.GazeSelection.Taskbar.Views.SampleData
{
    public class SampleTrackStatusControlViewModel : TrackStatusControlViewModel
    {
        /// <summary>
        /// Both base dependencies are passed as null.
        /// </summary>
        public SampleTrackStatusControlViewModel() : base(null,null)
        {
            LeftEyePosition = new Point(35, 10);
            RightEyePosition = new Point(50, 10);
        }
    }
}
