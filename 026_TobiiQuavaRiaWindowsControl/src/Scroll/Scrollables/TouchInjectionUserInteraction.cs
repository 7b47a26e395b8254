/*
 * Scrolls by injecting a touch drag (Windows 8 and later touch injection): the finger goes down
 * at the position set, moves the given distance along one axis and lifts.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;

    internal class TouchInjectionUserInteraction
    {
        private const uint PointerFlagInRange = 0x00000002;
        private const uint PointerFlagInContact = 0x00000004;
        private const uint PointerFlagDown = 0x00010000;
        private const uint PointerFlagUpdate = 0x00020000;
        private const uint PointerFlagUp = 0x00040000;
        private const uint PointerInputTypeTouch = 2;
        private const uint TouchFeedbackDefault = 1;
        private const uint TouchMaskContactArea = 0x00000001;
        private const int ContactRadius = 2;
        private const int MoveSteps = 5;

        private static bool _initialized;

        private Point _position;

        public void SetPosition(Point position)
        {
            _position = position;
        }

        /// <summary>
        /// Drags a finger from the set position by a distance, horizontally or vertically.
        /// </summary>
        public void Scroll(Point startPoint, int distance, bool horizontal)
        {
            if (!_initialized)
            {
                if (!InitializeTouchInjection(1, TouchFeedbackDefault))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                _initialized = true;
            }

            var origin = new Point(_position.X + startPoint.X, _position.Y + startPoint.Y);
            Inject(origin, PointerFlagDown | PointerFlagInRange | PointerFlagInContact);
            for (int step = 1; step <= MoveSteps; step++)
            {
                int offset = distance * step / MoveSteps;
                var point = horizontal ? new Point(origin.X + offset, origin.Y) : new Point(origin.X, origin.Y + offset);
                Inject(point, PointerFlagUpdate | PointerFlagInRange | PointerFlagInContact);
            }

            var end = horizontal ? new Point(origin.X + distance, origin.Y) : new Point(origin.X, origin.Y + distance);
            Inject(end, PointerFlagUp);
        }

        private static void Inject(Point point, uint flags)
        {
            var contact = new PointerTouchInfo
            {
                pointerInfo = new PointerInfo
                {
                    pointerType = PointerInputTypeTouch,
                    pointerId = 0,
                    pointerFlags = flags,
                    ptPixelLocationX = point.X,
                    ptPixelLocationY = point.Y
                },
                touchMask = TouchMaskContactArea,
                rcContactLeft = point.X - ContactRadius,
                rcContactTop = point.Y - ContactRadius,
                rcContactRight = point.X + ContactRadius,
                rcContactBottom = point.Y + ContactRadius
            };

            if (!InjectTouchInput(1, new[] { contact }))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PointerInfo
        {
            public uint pointerType;
            public uint pointerId;
            public uint frameId;
            public uint pointerFlags;
            public IntPtr sourceDevice;
            public IntPtr hwndTarget;
            public int ptPixelLocationX;
            public int ptPixelLocationY;
            public int ptHimetricLocationX;
            public int ptHimetricLocationY;
            public int ptPixelLocationRawX;
            public int ptPixelLocationRawY;
            public int ptHimetricLocationRawX;
            public int ptHimetricLocationRawY;
            public uint dwTime;
            public uint historyCount;
            public int inputData;
            public uint dwKeyStates;
            public ulong performanceCount;
            public int buttonChangeType;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PointerTouchInfo
        {
            public PointerInfo pointerInfo;
            public uint touchFlags;
            public uint touchMask;
            public int rcContactLeft;
            public int rcContactTop;
            public int rcContactRight;
            public int rcContactBottom;
            public int rcContactRawLeft;
            public int rcContactRawTop;
            public int rcContactRawRight;
            public int rcContactRawBottom;
            public uint orientation;
            public uint pressure;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool InitializeTouchInjection(uint maxCount, uint feedbackMode);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool InjectTouchInput(uint count, [In] PointerTouchInfo[] contacts);
    }
}
