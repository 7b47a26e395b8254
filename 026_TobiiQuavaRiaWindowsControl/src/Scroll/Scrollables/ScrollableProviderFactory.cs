/*
 * Hands out one provider created in the static constructor; every call returns that same instance,
 * and the process id and class name are ignored.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    using System.Text;

    static class ScrollableProviderFactory
    {
        static ScrollableProviderFactory()
        {
            _automationScrollableProvider = new AutomationScrollableProvider();           
        }

        static AutomationScrollableProvider _automationScrollableProvider;

        internal static IScrollableProvider GetProvider(int processId, StringBuilder className)
        {
            return _automationScrollableProvider;
        }
    }
}
