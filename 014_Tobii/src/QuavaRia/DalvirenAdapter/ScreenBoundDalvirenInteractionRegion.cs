/*
 * Reports gaze events on a screen rectangle back to the host. Focus entry, focus exit and
 * activation send GazeEnter, GazeLeave or Click through the stored callback, with this region's
 * index as param 1 and zero as param 2.
 */
using System.Windows;
using Tobii.QuavaRia.Client.Interaction;

namespace Tobii.QuavaRia.DalvirenAdapter
{
    class ScreenBoundDalvirenInteractionRegion : ScreenBoundInteractionRegion
    {
        readonly int _index;
        readonly MessageCallbackDelegate _callback;
    
        public ScreenBoundDalvirenInteractionRegion(Rect rect, int index, MessageCallbackDelegate callback) : base(rect) 
        {
            _index = index;
            _callback = callback;
        }

        public override void OnFocusEnter(IFeedbackApplicable fromRegion)
        {
            // The host is notified before the base focus handling runs.
            _callback(Message.GazeEnter, _index, 0);
            base.OnFocusEnter(fromRegion);
        }
        public override void OnFocusLeave(IFeedbackApplicable toRegion)
        {
            _callback(Message.GazeLeave, _index, 0);
            base.OnFocusLeave(toRegion);
        }

        public override void OnActivate(ActivationSource source)
        {
            _callback(Message.Click, _index, 0);
            base.OnActivate(source);
        }
    }
}
