using ZalreRia.SharedComponents.Shortcuts.Predefined;

namespace ZalreRia.SharedComponents.Shortcuts.Utilities.Extensions
{
    public static class PredefinedActionExtensions
    {
        public static PredefinedShortcut CreatePredefinedShortcut(this IPredefinedAction action, string title, bool isEnabled, bool isStatic, bool isSticky)
        {
            return new PredefinedShortcut(action, title, isEnabled, isStatic, isSticky);
        }
    }
}
