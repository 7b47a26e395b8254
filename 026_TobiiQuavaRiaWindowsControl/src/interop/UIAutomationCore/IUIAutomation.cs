using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace interop.UIAutomationCore
{
    /// <summary>
    /// COM interop declaration of UI Automation's IUIAutomation (UIAutomationClient.h), the entry
    /// point object of the CUIAutomation class, with only the members called here.
    /// </summary>
    [ComImport, Guid("30CBE57D-D9D0-452A-AB13-7AC5AC4825EE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIAutomation
    {
        void _VtblGap1_8();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement ElementFromPointBuildCache([In] tagPOINT point, [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);

        void _VtblGap2_1();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationTreeWalker CreateTreeWalker([In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCondition condition);

        void _VtblGap3_6();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationCacheRequest CreateCacheRequest();

        void _VtblGap4_2();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationCondition CreatePropertyCondition([In] int propertyId, [In, MarshalAs(UnmanagedType.Struct)] object value);
    }
}
