using System;
using System.Windows.Input;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    /// <summary>
    /// The way the tasks move the cursor, click, press, release and scroll. Points are in DIU.
    /// </summary>
    public interface IUserInteraction {
        bool IsScrollMode { get; set; }

        void SetPosition(DiuPoint targetPoint);

        void Click(MouseButton button);

        void Press(MouseButton button);

        void Release(MouseButton button);

        void Scroll(DiuPoint startScrollPoint, int delta, bool horizontal);

        /// <summary>
        /// The type of the interaction that acts at the point (a scroll override may pick another
        /// one than the default).
        /// </summary>
        Type GetUserInteractionTypeFromPoint(DiuPoint point);
    }
}
