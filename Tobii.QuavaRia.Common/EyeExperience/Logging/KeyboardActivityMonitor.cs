using System;
using System.Collections.Generic;

namespace Tobii.QuavaRia.Common.EyeExperience.Logging
{
    /// <summary>
    /// Tells typing from single key presses: the user is typing when the last few key presses came
    /// close together.
    /// </summary>
    public sealed class KeyboardActivityMonitor
    {
        /// <summary>
        /// Key presses that make typing.
        /// </summary>
        private const int TypingKeyPresses = 3;

        /// <summary>
        /// The time within which those key presses must come.
        /// </summary>
        private static readonly TimeSpan TypingInterval = TimeSpan.FromSeconds(2);

        private readonly Queue<DateTime> _activities = new Queue<DateTime>();

        private readonly object _lock = new object();

        /// <summary>
        /// Records a key press.
        /// </summary>
        public void AddActivity(DateTime time)
        {
            lock (_lock)
            {
                _activities.Enqueue(time);
                while (_activities.Count > TypingKeyPresses)
                {
                    _activities.Dequeue();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the last key presses came close enough together to be typing.
        /// </summary>
        public bool IsTyping
        {
            get
            {
                lock (_lock)
                {
                    if (_activities.Count < TypingKeyPresses)
                    {
                        return false;
                    }

                    DateTime first = _activities.Peek();
                    DateTime last = first;
                    foreach (var activity in _activities)
                    {
                        last = activity;
                    }

                    return last - first <= TypingInterval;
                }
            }
        }
    }
}
