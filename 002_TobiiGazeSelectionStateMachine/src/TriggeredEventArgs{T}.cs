/*
 * Event args holding one payload of type T, set only at construction.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;

    public class TriggeredEventArgs<T> : EventArgs
    {
        public TriggeredEventArgs(T data) 
            : base()
        {
            this.Data = data;
        }

        public T Data { get; private set; }
    }
}
