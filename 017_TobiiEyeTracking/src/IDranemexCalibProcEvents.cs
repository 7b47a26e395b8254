using System;

namespace Tobii.EyeTracking
{
    /// <summary>
    /// The events of a calibration procedure, in the order of its steps
    /// </summary>
    public interface IDranemexCalibProcEvents
    {
        event EventHandler<EventArgs> Starting;

        event EventHandler<EventArgs> Started;

        event EventHandler<DranemexCalibPointEventArgs> MoveToPoint;

        event EventHandler<DranemexCalibPointEventArgs> MoveToPointCompleted;

        event EventHandler<EventArgs> ActivateStimuli;

        event EventHandler<DranemexCalibPointEventArgs> ProcessPoint;

        event EventHandler<DranemexCalibPointEventArgs> ProcessPointCompleted;

        event EventHandler<EventArgs> DeactivateStimuli;

        event EventHandler<DranemexCalibProcCompletedEventArgs> Completing;

        event EventHandler<DranemexCalibProcCompletedEventArgs> Completed;

        event EventHandler<DranemexErrorEventArgs> Error;
    }
}
