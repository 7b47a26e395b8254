using System.Runtime.InteropServices;

namespace interop.UIAutomationCore
{
    /// <summary>
    /// COM interop declaration of UI Automation's IUIAutomationCondition (UIAutomationClient.h); it
    /// is only handed back to UI Automation.
    /// </summary>
    [ComImport, Guid("352FFBA8-0973-437C-A61F-F64CAFD81DF9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIAutomationCondition
    {
    }
}
