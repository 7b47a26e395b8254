/*
 * Declares managed views of UI Automation COM types: a tree walker interface that returns an
 * element's parent, first child, next sibling or a normalized element built with a cache request,
 * plus scroll and scope enums and point and rectangle structs. Calls reach native methods by
 * vtable slot position, so method order matters, and the enum values and struct layouts must match
 * native ones exactly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace interop.UIAutomationCore
{
    /// <summary>
    /// InterfaceIsIUnknown means the declared slots follow the three IUnknown methods directly,
    /// with no IDispatch slots in between.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("4042C624-389C-4AFC-A630-9DF854A541FC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIAutomationTreeWalker
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement GetParentElement(
            [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement GetFirstChildElement(
            [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
        /// <summary>
        /// The runtime treats _VtblGap1_1 as one reserved slot, keeping GetNextSiblingElement at
        /// its native position; removing or moving it would send every later call to the wrong
        /// native method.
        /// </summary>
        void _VtblGap1_1();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement GetNextSiblingElement(
            [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element);
        /// <summary>
        /// Reserves seven slots, so NormalizeElementBuildCache lands after them.
        /// </summary>
        void _VtblGap2_7();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIAutomationElement NormalizeElementBuildCache(
            [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationElement element, 
            [In, MarshalAs(UnmanagedType.Interface)] IUIAutomationCacheRequest cacheRequest);
    }

    [TypeIdentifier("944de083-8fb8-45cf-bcb7-c477acb2f897", "interop.UIAutomationCore.ScrollAmount")]
    public enum ScrollAmount
    {
        ScrollAmount_LargeDecrement = 0,
        ScrollAmount_SmallDecrement = 1,
        ScrollAmount_NoAmount = 2,
        ScrollAmount_LargeIncrement = 3,
        ScrollAmount_SmallIncrement = 4
    }

    [TypeIdentifier("944de083-8fb8-45cf-bcb7-c477acb2f897", "interop.UIAutomationCore.TreeScope")]
    public enum TreeScope
    {
        TreeScope_Element = 1,
        TreeScope_Children = 2,
        TreeScope_Descendants = 4,
        TreeScope_Parent = 8,
        TreeScope_Ancestors = 0x10,
        /// <summary>
        /// Subtree combines Element, Children and Descendants as flags: 1 | 2 | 4 = 7.
        /// </summary>
        TreeScope_Subtree = 7
    }

    /// <summary>
    /// Sequential layout with two 32-bit ints makes an 8-byte block passed as is to native code, so
    /// field order must stay x then y.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("944de083-8fb8-45cf-bcb7-c477acb2f897", "interop.UIAutomationCore.tagPOINT")]
    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4), TypeIdentifier("944de083-8fb8-45cf-bcb7-c477acb2f897", "interop.UIAutomationCore.tagRECT")]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
