/*
 * Defines four gaze-selection actions on top of the shared PredefinedAction set. Each is exposed
 * as a static IPredefinedAction property that creates its instance on the first read and returns
 * that same instance on every later read. Because the instance is reused, callers can compare
 * actions by reference and use them as dictionary keys.
 */
using ZalreRia.SharedComponents.Shortcuts.Predefined;

namespace Tobii.GazeSelection.Tasks.Shortcuts.Model
{
    public class GazeSelectionPredefinedAction : PredefinedAction
    {
        private static GazeSelectionPredefinedAction hideTaskbar;

        private static GazeSelectionPredefinedAction switchSide;

        private static GazeSelectionPredefinedAction launchVirtualRemote;

        private static GazeSelectionPredefinedAction launchTrackStatus;

        protected GazeSelectionPredefinedAction() : base() { }

        /// <summary>
        /// The name becomes the action's Name, which the shortcuts initializer appends to its
        /// resource prefix to look up a localized title, for example "HideTaskbar".
        /// </summary>
        protected GazeSelectionPredefinedAction(string name) : base(name) { }

        public static IPredefinedAction HideTaskbar
        {
            // The null-coalescing assignment creates the instance on the first read only; later
            // reads return the cached field, so every key built from it matches.
            get { return hideTaskbar ?? (hideTaskbar = new GazeSelectionPredefinedAction("HideTaskbar")); }
        }

        public static IPredefinedAction SwitchSide
        {
            get { return switchSide ?? (switchSide = new GazeSelectionPredefinedAction("SwitchSide")); }
        }

        public static IPredefinedAction LaunchVirtualRemote
        {
            get { return launchVirtualRemote ?? (launchVirtualRemote = new GazeSelectionPredefinedAction("LaunchVirtualRemote")); }
        }

        public static IPredefinedAction LaunchTrackStatus
        {
            get { return launchTrackStatus ?? (launchTrackStatus = new GazeSelectionPredefinedAction("LaunchTrackStatus")); }
        }
    }
}
