using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks.MouseCursorTypes {
    /// <summary>
    /// Pans by touch sideways only; vertical scrolling goes through the mouse wheel.
    /// </summary>
    public class TouchInjectionHorizontalScrollOnlyUserInteraction : TouchInjectionUserInteraction {
        private readonly SendInputUserInteraction _wheel = new SendInputUserInteraction();

        public override void Scroll(DiuPoint startScrollPoint, int delta, bool horizontal) {
            if (horizontal) {
                base.Scroll(startScrollPoint, delta, true);
            }
            else {
                _wheel.Scroll(startScrollPoint, delta, false);
            }
        }
    }
}
