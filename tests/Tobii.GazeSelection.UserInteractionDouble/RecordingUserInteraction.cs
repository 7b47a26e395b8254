namespace Tobii.GazeSelection.Tasks.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Input;
    using Tobii.GazeSelection.Tasks.MouseClicks;
    using ZalreRia.SharedComponents.DisplayAreaHandling;

    /// <summary>
    /// Records what the tasks do with the mouse, one line per call ("move 10,20", "click Left",
    /// "press Left", "release Left", "scroll 3 vertical").
    /// </summary>
    public class RecordingUserInteraction : IUserInteraction
    {
        private readonly object _lock = new object();

        public List<string> Calls { get; } = new List<string>();

        public List<DiuPoint> Positions { get; } = new List<DiuPoint>();

        public bool IsScrollMode { get; set; }

        public void SetPosition(DiuPoint targetPoint)
        {
            lock (_lock)
            {
                Positions.Add(targetPoint);
            }

            Record(string.Format(CultureInfo.InvariantCulture, "move {0:0},{1:0}", targetPoint.X, targetPoint.Y));
        }

        public void Click(MouseButton button)
        {
            Record("click " + button);
        }

        public void Press(MouseButton button)
        {
            Record("press " + button);
        }

        public void Release(MouseButton button)
        {
            Record("release " + button);
        }

        public void Scroll(DiuPoint startScrollPoint, int delta, bool horizontal)
        {
            Record("scroll " + delta + (horizontal ? " horizontal" : " vertical"));
        }

        public Type GetUserInteractionTypeFromPoint(DiuPoint point)
        {
            return GetType();
        }

        private void Record(string call)
        {
            lock (_lock)
            {
                Calls.Add(call);
            }
        }
    }
}
