using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The size of the eye tracker's calibration plane changed.
    /// </summary>
    public class CalibrationPlaneSizeChangedEventArgs : EventArgs
    {
        public CalibrationPlaneSizeChangedEventArgs(System.Windows.Size size)
        {
            Size = size;
        }

        public System.Windows.Size Size { get; private set; }
    }
}
