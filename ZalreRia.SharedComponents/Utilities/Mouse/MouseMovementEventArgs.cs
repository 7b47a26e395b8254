using System;

namespace ZalreRia.SharedComponents.Utilities.Mouse
{
    public class MouseMovementEventArgs : EventArgs
    {
        public MouseMovementEventArgs(bool isMoving)
        {
            IsMoving = isMoving;
        }

        public bool IsMoving { get; private set; }
    }
}
