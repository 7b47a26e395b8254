/*
 * Contract for a gaze typing mode: start typing, optionally auto-positioning the keyboard, and
 * stop typing. It also sets the dock side and signals a failed start through a trigger.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Triggers;

namespace Tobii.GazeSelection.Keyboard
{
    public interface IGazeType
    {
        ManualTrigger<object> FailToStartTrigger { get; }

        KeyboardDockSide DockSide { get; set; }

        void StartTyping(bool autoPositionKeyboard);

        void StopTyping();

        void Dispose();
    }
}
