using System;
using System.Runtime.InteropServices;
using Tobii.GazeSelection.Tasks.PlatformServices;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.Tasks.Touch
{
    /// <summary>
    /// Injects one touch contact (Windows 8 and later): down, update and up frames at pixel points.
    /// </summary>
    internal static class TouchInjector
    {
        private const int ContactHalfSize = 2;
        private static bool _initialized;

        public static bool IsAvailable
        {
            get { return Environment.OSVersion.HasWindows8Capabilities(); }
        }

        public static bool Down(uint identifier, PixelPoint point)
        {
            return Inject(identifier, point, NativeMethods.POINTER_FLAG_DOWN | NativeMethods.POINTER_FLAG_INRANGE | NativeMethods.POINTER_FLAG_INCONTACT);
        }

        public static bool Update(uint identifier, PixelPoint point)
        {
            return Inject(identifier, point, NativeMethods.POINTER_FLAG_UPDATE | NativeMethods.POINTER_FLAG_INRANGE | NativeMethods.POINTER_FLAG_INCONTACT);
        }

        public static bool Up(uint identifier, PixelPoint point)
        {
            return Inject(identifier, point, NativeMethods.POINTER_FLAG_UP);
        }

        private static bool Inject(uint identifier, PixelPoint point, uint flags)
        {
            if (!_initialized)
            {
                _initialized = NativeMethods.InitializeTouchInjection(1, NativeMethods.TOUCH_FEEDBACK_DEFAULT);
            }

            var contact = new NativeMethods.POINTER_TOUCH_INFO();
            contact.PointerInfo.PointerType = NativeMethods.PT_TOUCH;
            contact.PointerInfo.PointerId = identifier;
            contact.PointerInfo.PointerFlags = flags;
            contact.PointerInfo.PtPixelLocation = new NativeMethods.POINT(point);
            contact.RcContact = new NativeMethods.RECT
            {
                Left = point.X - ContactHalfSize,
                Top = point.Y - ContactHalfSize,
                Right = point.X + ContactHalfSize,
                Bottom = point.Y + ContactHalfSize
            };
            return NativeMethods.InjectTouchInput(1, new[] { contact });
        }
    }
}
