/*
 * Mirrors the screen-bound region for a region located through a window identifier. Focus entry,
 * focus exit and activation call the stored callback with GazeEnter, GazeLeave or Click, the
 * region index as param 1 and zero as param 2, and then run the base handler.
 */
using Tobii.QuavaRia.Client.Interaction;

namespace Tobii.QuavaRia.DalvirenAdapter
{
    class WindowBoundDalvirenInteractionRegion : WindowBoundInteractionRegion
    {
        readonly int _index;
        readonly MessageCallbackDelegate _callback;
    
        public WindowBoundDalvirenInteractionRegion(WindowBoundInteractionRegionIdentifier regionIdentifier, int index, MessageCallbackDelegate callback) : base(regionIdentifier) 
        {
            _index = index;
            _callback = callback;
        }

        public override void OnFocusEnter(IFeedbackApplicable fromRegion)
        {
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
