using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace interop.UIAutomationCore
{
    /// <summary>
    /// COM interop declaration of UI Automation's IUIAutomationElement (UIAutomationClient.h), with
    /// only the members called here; the _VtblGap methods keep the native vtable slots of the rest.
    /// </summary>
    [ComImport, Guid("D22108AA-8AC5-49A5-837B-37BBB3D7591E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIAutomationElement
    {
        void _VtblGap1_7();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        dynamic GetCurrentPropertyValue([In] int propertyId);

        void _VtblGap2_6();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetCachedPattern([In] int patternId);

        void _VtblGap3_36();

        string CachedLocalizedControlType { [return: MarshalAs(UnmanagedType.BStr)] get; }

        string CachedName { [return: MarshalAs(UnmanagedType.BStr)] get; }

        void _VtblGap4_6();

        string CachedClassName { [return: MarshalAs(UnmanagedType.BStr)] get; }

        void _VtblGap5_5();

        IntPtr CachedNativeWindowHandle { get; }

        void _VtblGap6_6();

        tagRECT CachedBoundingRectangle { get; }
    }
}
