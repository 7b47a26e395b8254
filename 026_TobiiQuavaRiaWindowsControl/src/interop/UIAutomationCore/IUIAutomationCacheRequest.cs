using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace interop.UIAutomationCore
{
    /// <summary>
    /// COM interop declaration of UI Automation's IUIAutomationCacheRequest (UIAutomationClient.h),
    /// with only the members called here.
    /// </summary>
    [ComImport, Guid("B32A92B5-BC25-4078-9C08-D7EE95C48E03"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIAutomationCacheRequest
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddProperty([In] int propertyId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddPattern([In] int patternId);
    }
}
