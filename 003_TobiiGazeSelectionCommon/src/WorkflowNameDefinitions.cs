/*
 * Keeps the workflow name strings in one place as read-only static properties, so code that picks
 * or registers a workflow uses one shared spelling that cannot be reassigned at run time. Each
 * property returns a fixed literal equal to its own name without the trailing "Name". The names
 * form groups: plain actions, their HighPrecision, Sticky and Safe variants with HighPrecision
 * combinations, and the gaze keyboard, settings and shortcuts workflows.
 */
namespace Tobii.GazeSelection.Common
{
    public static class WorkflowNameDefinitions
    {

        /// <summary>
        /// The first seven names cover idle and the plain actions. Later groups reuse these action
        /// words with HighPrecision, Sticky or Safe in front; for example, LeftClickWorkflow
        /// becomes HighPrecisionLeftClickWorkflow.
        /// </summary>
        public static string IdleWorkflowName
        {
            get { return "IdleWorkflow"; }
        }
        public static string LeftClickWorkflowName
        {
            get { return "LeftClickWorkflow"; }
        }
        public static string RightClickWorkflowName
        {
            get { return "RightClickWorkflow"; }
        }
        public static string DoubleClickWorkflowName
        {
            get { return "DoubleClickWorkflow"; }
        }
        public static string MoveCursorWorkflowName
        {
            get { return "MoveCursorWorkflow"; }
        }
        public static string DragDropWorkflowName
        {
            get { return "DragDropWorkflow"; }
        }
        public static string ScrollWorkflowName
        {
            get { return "ScrollWorkflow"; }
        }
        /// <summary>
        /// The five names containing GazeKeyboard stand outside the prefix scheme and have no
        /// HighPrecision, Sticky or Safe variants in this list.
        /// </summary>
        public static string LeftClickThenGazeKeyboardWorkflowName
        {
            get { return "LeftClickThenGazeKeyboardWorkflow"; }
        }
        public static string GazeKeyboardAtBottomWorkflowName
        {
            get { return "GazeKeyboardAtBottomWorkflow"; }
        }
        public static string GazeKeyboardWorkflowName
        {
            get { return "GazeKeyboardWorkflow"; }
        }
        public static string CloseGazeKeyboardWorkflowName
        {
            get { return "CloseGazeKeyboardWorkflow"; }
        }
        public static string MoveGazeKeyboardWorkflowName
        {
            get { return "MoveGazeKeyboardWorkflow"; }
        }
        /// <summary>
        /// These are the HighPrecision variants of all six plain actions, in the same order, each
        /// being the plain string with HighPrecision in front.
        /// </summary>
        public static string HighPrecisionLeftClickWorkflowName
        {
            get { return "HighPrecisionLeftClickWorkflow"; }
        }
        public static string HighPrecisionRightClickWorkflowName
        {
            get { return "HighPrecisionRightClickWorkflow"; }
        }
        public static string HighPrecisionDoubleClickWorkflowName
        {
            get { return "HighPrecisionDoubleClickWorkflow"; }
        }
        public static string HighPrecisionMoveCursorWorkflowName
        {
            get { return "HighPrecisionMoveCursorWorkflow"; }
        }
        public static string HighPrecisionDragDropWorkflowName
        {
            get { return "HighPrecisionDragDropWorkflow"; }
        }
        public static string HighPrecisionScrollWorkflowName
        {
            get { return "HighPrecisionScrollWorkflow"; }
        }
        /// <summary>
        /// Settings and the three Shortcuts names, like the keyboard names, have no prefixed
        /// variants.
        /// </summary>
        public static string SettingsWorkflowName
        {
            get { return "SettingsWorkflow"; }
        }
        public static string ShortcutsWorkflowName
        {
            get { return "ShortcutsWorkflow"; }
        }
        public static string ShortcutsUponFixationWorkflowName
        {
            get { return "ShortcutsUponFixationWorkflow"; }
        }
        public static string ShortcutsEmptyWorkflowName
        {
            get { return "ShortcutsEmptyWorkflow"; }
        }
        /// <summary>
        /// Sticky covers five actions and leaves out Scroll.
        /// </summary>
        public static string StickyLeftClickWorkflowName
        {
            get { return "StickyLeftClickWorkflow"; }
        }
        public static string StickyRightClickWorkflowName
        {
            get { return "StickyRightClickWorkflow"; }
        }
        public static string StickyDoubleClickWorkflowName
        {
            get { return "StickyDoubleClickWorkflow"; }
        }
        public static string StickyDragDropWorkflowName
        {
            get { return "StickyDragDropWorkflow"; }
        }
        public static string StickyMoveCursorWorkflowName
        {
            get { return "StickyMoveCursorWorkflow"; }
        }
        /// <summary>
        /// The HighPrecision combinations put HighPrecision before Sticky and mirror the five
        /// Sticky names above in the same order.
        /// </summary>
        public static string HighPrecisionStickyLeftClickWorkflowName
        {
            get { return "HighPrecisionStickyLeftClickWorkflow"; }
        }
        public static string HighPrecisionStickyRightClickWorkflowName
        {
            get { return "HighPrecisionStickyRightClickWorkflow"; }
        }
        public static string HighPrecisionStickyDoubleClickWorkflowName
        {
            get { return "HighPrecisionStickyDoubleClickWorkflow"; }
        }
        public static string HighPrecisionStickyDragDropWorkflowName
        {
            get { return "HighPrecisionStickyDragDropWorkflow"; }
        }
        public static string HighPrecisionStickyMoveCursorWorkflowName
        {
            get { return "HighPrecisionStickyMoveCursorWorkflow"; }
        }
        /// <summary>
        /// Safe covers only four actions, without MoveCursor and Scroll.
        /// </summary>
        public static string SafeLeftClickWorkflowName
        {
            get { return "SafeLeftClickWorkflow"; }
        }
        public static string SafeRightClickWorkflowName
        {
            get { return "SafeRightClickWorkflow"; }
        }
        public static string SafeDoubleClickWorkflowName
        {
            get { return "SafeDoubleClickWorkflow"; }
        }
        public static string SafeDragDropWorkflowName
        {
            get { return "SafeDragDropWorkflow"; }
        }
        /// <summary>
        /// These four HighPrecision combinations mirror the Safe names above in the same order.
        /// </summary>
        public static string HighPrecisionSafeLeftClickWorkflowName
        {
            get { return "HighPrecisionSafeLeftClickWorkflow"; }
        }
        public static string HighPrecisionSafeRightClickWorkflowName
        {
            get { return "HighPrecisionSafeRightClickWorkflow"; }
        }
        public static string HighPrecisionSafeDoubleClickWorkflowName
        {
            get { return "HighPrecisionSafeDoubleClickWorkflow"; }
        }
        public static string HighPrecisionSafeDragDropWorkflowName
        {
            get { return "HighPrecisionSafeDragDropWorkflow"; }
        }
    }
}
