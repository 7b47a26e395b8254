/*
 * Adds up how long a coordinate stays on one task across repeated enter and leave pairs, and
 * carries two flags that callers set. Enter opens an interval. Leave or CalculateDuration closes
 * it, adds the elapsed time to the total and clears the start, so a close without an open adds
 * nothing. Equality and hashing go by task identity, so one record stands for one task in hashed
 * collections.
 */
using System;

namespace Tobii.GazeSelection.Taskbar.Model
{
    internal class TaskOperationMetaData
    {
        /// <summary>
        /// Null means no interval is currently open.
        /// </summary>
        private DateTime? _enterTimestamp;

        public TaskOperationMetaData(ITaskModel taskModel)
        {
            TaskModel = taskModel;
            IsEnterTriggered = false;
            IsLeaveTriggered = false;
        }

        public ITaskModel TaskModel { get; private set; }

        /// <summary>
        /// Plain caller-managed flags; Enter, Leave and the duration methods never change them.
        /// </summary>
        public bool IsEnterTriggered { get; set; }
        public bool IsLeaveTriggered { get; set; }

        public TimeSpan TotalOperationDuration { get; private set; }

        public bool HasEnterTimestamp { get { return _enterTimestamp != null; } }

        public static bool operator !=(TaskOperationMetaData op1, TaskOperationMetaData op2)
        {
            return !(op1 == op2);
        }

        /// <summary>
        /// Equality is by task identity only: two records for the same task object are equal
        /// whatever their durations. Null equals only null.
        /// </summary>
        public static bool operator ==(TaskOperationMetaData op1, TaskOperationMetaData op2)
        {
            if (ReferenceEquals(op1, op2))
            {
                return true;
            }

            if (ReferenceEquals(op1, null) || ReferenceEquals(op2, null))
            {
                return false;
            }

            // Reference comparison, so two distinct task objects with identical names are still
            // unequal.
            return ReferenceEquals(op1.TaskModel, op2.TaskModel);
        }

        /// <summary>
        /// Clears both the total and any open interval, so a later Leave without a new Enter adds
        /// nothing.
        /// </summary>
        public void ResetOperationDuration()
        {
            TotalOperationDuration = TimeSpan.Zero;
            _enterTimestamp = null;
        }

        public override bool Equals(object obj)
        {
            var other = (TaskOperationMetaData) obj;

            // A null argument is never equal to an existing instance.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return this == other;
        }

        public override int GetHashCode()
        {
            // Built from the same TaskModel that == compares, so equal records hash alike.
            return TaskModel.GetHashCode();
        }

        public void CalculateDuration(DateTime timestamp)
        {
            if (_enterTimestamp == null)
            {
                return;
            }

            // Example: entered at 12.0 s and closed at 14.5 s adds 2.5 s; clearing the start
            // afterwards stops a second close from counting the interval again.
            TotalOperationDuration += timestamp.Subtract(_enterTimestamp.Value);
            _enterTimestamp = null;
        }

        public void Enter(DateTime timestamp)
        {
            // A second Enter before a close overwrites the start, so the earlier open time is
            // never counted.
            _enterTimestamp = timestamp;
        }

        public void Leave(DateTime timestamp)
        {
            if (_enterTimestamp == null)
            {
                return;
            }

            CalculateDuration(timestamp);
        }
    }
}
