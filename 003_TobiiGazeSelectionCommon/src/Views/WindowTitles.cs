/*
 * Holds the fixed title strings of the program's windows as constants, so they can also be used
 * where C# needs a constant, such as attribute arguments or switch cases.
 */
using System.Diagnostics.CodeAnalysis;

namespace Tobii.GazeSelection.Common.Views
{
    [SuppressMessage("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed", Justification = "WindowTitles is only a constant holder type.")]
    public static class WindowTitles
    {
        /// <summary>
        /// Const values are copied into every assembly that uses them, so after a change those
        /// assemblies must be rebuilt. This title alone lacks the GazeSelection prefix.
        /// </summary>
        public const string DockedTaskbarWindowTitle = "TaskbarWindow";
        public const string ShortcutsWindowTitle = "GazeSelectionShortcutsWindow";
        public const string SettingsWindowTitle = "GazeSelectionSettingsWindow";
        public const string FeedbackWindowTitle = "GazeSelectionFeedbackWindow";
        public const string ZoomWindowTitle = "GazeSelectionZoomWindow";
        public const string StickyActivationFeedbackWindowTitle = "GazeSelectionStickyDwellFeedbackWindow";
        public const string KeyboardWindowTitle = "GazeSelectionKeyboardWindow";
    }
}
