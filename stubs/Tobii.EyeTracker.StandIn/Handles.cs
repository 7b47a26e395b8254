// Stands in for the native tetio library: its objects are handed out as opaque handles, as the
// native library hands out pointers.
using System;
using System.Runtime.InteropServices;

namespace Tobii.EyeTracker.StandIn
{
    internal static class Handles
    {
        public static IntPtr New(object target)
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(target));
        }

        public static T Get<T>(IntPtr handle) where T : class
        {
            var target = handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target as T;
            if (target == null)
            {
                throw new TetioException(TetioException.InvalidArguments, "Invalid " + typeof(T).Name + " handle");
            }
            return target;
        }

        public static void Free(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(handle).Free();
            }
        }
    }
}
