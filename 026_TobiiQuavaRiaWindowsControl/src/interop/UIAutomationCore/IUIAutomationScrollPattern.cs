using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace interop.UIAutomationCore
{
    /// <summary>
    /// COM interop declaration of UI Automation's IUIAutomationScrollPattern (UIAutomationClient.h),
    /// with only the members called here.
    /// </summary>
    [ComImport, Guid("88F4D42A-E881-459D-A77C-73BBBB7E02DC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIAutomationScrollPattern
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Scroll([In] ScrollAmount horizontalAmount, [In] ScrollAmount verticalAmount);

        void _VtblGap1_1();

        double CurrentHorizontalScrollPercent { get; }

        double CurrentVerticalScrollPercent { get; }
    }
}
