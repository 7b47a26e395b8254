/*
 * Holds the fixed catalogue of workflow definitions and looks them up by name. The constructor
 * builds the whole list once through CreateDefinitions. Each entry pairs a name from
 * WorkflowNameDefinitions with its ordered part names and, for some entries, a list of sticky
 * activation methods. DefinedWorkflowNames lists the names in that order. GetDefinition returns
 * the first definition whose name matches exactly and throws when none does. Nothing in the class
 * changes the catalogue after construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Core
{
    /// <summary>
    /// Each reader builds its own list, so two readers hold separate but equal definition objects.
    /// </summary>
    public class WorkflowDefinitionReader
    {
        /// <summary>
        /// Set once in the constructor and not modified afterwards. Its order is the order of the
        /// Add calls in CreateDefinitions.
        /// </summary>
        private readonly IEnumerable<WorkflowDefinition> _definitions;

        public WorkflowDefinitionReader()
        {
            _definitions = CreateDefinitions();
        }

        /// <summary>
        /// The projection is lazy, so each enumeration runs Select over the stored list again.
        /// Since the list stays fixed, every enumeration yields the same names.
        /// </summary>
        public IEnumerable<String> DefinedWorkflowNames
        {
            get
            {
            return _definitions.Select(wfd => wfd.WorkflowName);
            }
        }

        /// <summary>
        /// Matching uses String.Equals on the stored name, which is ordinal and case-sensitive. A
        /// null argument matches nothing, because Equals(null) returns false, and so leads to the
        /// ArgumentException. If two definitions had equal names, FirstOrDefault would return the
        /// one added first. Stored names are never null, because WorkflowDefinition rejects null
        /// names.
        /// </summary>
        public WorkflowDefinition GetDefinition(string definitionName)
        {
            var desiredDefinition = _definitions.FirstOrDefault(wfd => wfd.WorkflowName.Equals(definitionName));

            if (desiredDefinition == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "No definition matching {0}, could be found.", definitionName));
            }

            return desiredDefinition;
        }


        /// <summary>
        /// Static and free of instance state; it returns a new list on each call. Each entry gives
        /// the workflow name, an optional sticky activation method list, and then its parts in
        /// order. An entry with a null or empty name or with no parts would throw from the
        /// WorkflowDefinition constructor while the reader is being built.
        /// </summary>
        private static IEnumerable<WorkflowDefinition> CreateDefinitions()
        {
            var definitions = new List<WorkflowDefinition>();

            // Left click has four parts, in order, starting with WiggleMousePositionAction and
            // ending with AutoHideTaskbarOnlySwitchPartial. No sticky list is given, so
            // StickyActivationMethods is empty.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.LeftClickWorkflowName,
                "WiggleMousePositionAction",
                "StandardZoomOrDirectSelectionPartial",
                "LeftClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            // Same shape as left click but without the wiggle step, and it uses the selection
            // partial variant that also names mouse click.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.RightClickWorkflowName,
                "StandardZoomDirectSelectionOrMouseClickPartial",
                "RightClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            // The double-click entries in the standard, high-precision and safe groups list Switch
            // as their only sticky method. The constructor without a list would give them an empty
            // one.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.DoubleClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Switch },
                "StandardZoomDirectSelectionOrMouseClickPartial",
                "DoubleClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            // Move cursor and drag-drop use the selection variant without a click marker.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.MoveCursorWorkflowName,
                "StandardZoomOrDirectSelectionPartialWithoutClickMarker",
                "MoveCursorAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            // Drag-drop runs two selection partials before its single action; the second is a dual
            // variant.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.DragDropWorkflowName,
                "StandardZoomOrDirectSelectionPartialWithoutClickMarker",
                "StandardDualZoomOrDualDirectSelectionPartial",
                "DragDropAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            // Scroll starts from a direct-selection partial rather than a zoom-or-direct-selection
            // one.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.ScrollWorkflowName,
                "DirectSelectionPartialWithoutClickMarker",
                "GazeScrollPartial",
                "AutoHideTaskbarOnlySwitchPartial"));

            // Ends with a gaze keyboard partial rather than the auto-hide-taskbar partial that
            // most entries finish with.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.LeftClickThenGazeKeyboardWorkflowName,
                "StandardZoomDirectSelectionOrMouseClickPartial",
                "LeftClickAction",
                "ShowGazeKeyboardAutoPositionPartial"));

            // One-part workflows like this one are at the minimum WorkflowDefinition accepts.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.GazeKeyboardAtBottomWorkflowName,
                "ShowGazeKeyboardAtBottomPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.GazeKeyboardWorkflowName,
                "ShowGazeKeyboardPartial"));

            // The high-precision group mirrors the standard group, with HighPrecisionZoom partials
            // in place of the zoom-or-direct-selection ones.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionLeftClickWorkflowName,
                "WiggleMousePositionAction",
                "HighPrecisionZoomPartial",
                "LeftClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionRightClickWorkflowName,
                "HighPrecisionZoomPartial",
                "RightClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionDoubleClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Switch },
                "HighPrecisionZoomPartial",
                "DoubleClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionMoveCursorWorkflowName,
                "HighPrecisionZoomPartialWithoutClickMarker",
                "MoveCursorAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionDragDropWorkflowName,
                "HighPrecisionZoomPartialWithoutClickMarker",
                "HighPrecisionDualZoomPartial",
                "DragDropAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionScrollWorkflowName,
                "HighPrecisionZoomPartialWithoutClickMarker",
                "GazeScrollPartial",
                "AutoHideTaskbarOnlySwitchPartial"));

            // The settings, shortcuts and gaze keyboard entries have no taskbar partial. Settings
            // ends by closing the gaze keyboard.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.SettingsWorkflowName,
                "SettingsPartial",
                "CloseGazeKeyboardPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.ShortcutsWorkflowName,
                "ShortcutsPartial"));

            // Parts run in the order given, so the fixation partial comes before the shortcuts
            // partial that the plain shortcuts workflow also uses.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.ShortcutsUponFixationWorkflowName,
                "ShortcutsFixationPartial",
                "ShortcutsPartial"));

            // EmptyPartial is what satisfies the at-least-one-part rule for this entry.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.ShortcutsEmptyWorkflowName,
                "EmptyPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.CloseGazeKeyboardWorkflowName,
                "CloseGazeKeyboardPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.MoveGazeKeyboardWorkflowName,
                "MoveGazeKeyboardPartial"));

            // Sticky Workflow Triggers
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.StickyLeftClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "WiggleMousePositionAction",
                "ActivationFeedbackPartialWithClickMarker",
                "LeftClickAction",
                "AutoHideTaskbarPartial"));

            // All entries in this sticky group and in the high-precision sticky group list both
            // Fixation and Switch as sticky methods. They end with AutoHideTaskbarPartial rather
            // than the switch-only variant, except the move-cursor entries, which end with
            // MoveCursorPartial.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.StickyRightClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "ActivationFeedbackPartialWithClickMarker",
                "RightClickAction",
                "AutoHideTaskbarPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.StickyDoubleClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "ActivationFeedbackPartialWithClickMarker",
                "DoubleClickAction",
                "AutoHideTaskbarPartial"));

            // Sticky drag-drop splits the drag into a press action and a release action, with a
            // drop feedback partial between them. The other drag-drop entries use the single
            // DragDropAction instead.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.StickyDragDropWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "ActivationFeedbackPartial",
                "LeftPressAction",
                "DropActivationFeedbackPartial",
                "LeftReleaseAction",
                "AutoHideTaskbarPartial"));

            // The move-cursor entries put the taskbar partial first, before MoveCursorPartial.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.StickyMoveCursorWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "AutoHideTaskbarWithOffsetPartial",
                "MoveCursorPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionStickyLeftClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "WiggleMousePositionAction",
                "ActivationFeedbackPartial",
                "HighPrecisionZoomPartial",
                "LeftClickAction",
                "AutoHideTaskbarPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionStickyRightClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "ActivationFeedbackPartial",
                "HighPrecisionZoomPartial",
                "RightClickAction",
                "AutoHideTaskbarPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionStickyDoubleClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "ActivationFeedbackPartial",
                "HighPrecisionZoomPartial",
                "DoubleClickAction",
                "AutoHideTaskbarPartial"));

            // Part names may repeat. HighPrecisionZoomPartialWithoutClickMarker appears twice,
            // once before the press and again after the drop feedback and before the release, for
            // seven parts in all.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionStickyDragDropWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "ActivationFeedbackPartial",
                "HighPrecisionZoomPartialWithoutClickMarker",
                "LeftPressAction",
                "DropActivationFeedbackPartial",
                "HighPrecisionZoomPartialWithoutClickMarker",
                "LeftReleaseAction",
                "AutoHideTaskbarPartial"));

            // Same parts as the standard sticky move-cursor entry; only the name differs.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionStickyMoveCursorWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Fixation, ActivationMethod.Switch },
                "AutoHideTaskbarWithOffsetPartial",
                "MoveCursorPartial"));

            // Safe Triggers

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.SafeLeftClickWorkflowName,
                "WiggleMousePositionAction",
                "StandardZoomOrDirectSelectionWithConfirmationPartial",
                "ConfirmActionPartial",
                "LeftClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            // The safe entries put a confirmation partial between the with-confirmation selection
            // partial and the action. For example, safe right click runs four parts: the selection
            // partial, ConfirmActionPartial, RightClickAction and the taskbar partial.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.SafeRightClickWorkflowName,
                "StandardZoomDirectSelectionOrMouseClickWithConfirmationPartial",
                "ConfirmActionPartial",
                "RightClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.SafeDoubleClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Switch },
                "StandardZoomDirectSelectionOrMouseClickWithConfirmationPartial",
                "ConfirmActionPartial",
                "DoubleClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            // Safe drag-drop confirms with ConfirmDualActionPartial, which pairs with its dual
            // with-confirmation selection partial.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.SafeDragDropWorkflowName,
                "StandardZoomOrDirectSelectionPartialWithoutClickMarker",
                "StandardDualZoomOrDualDirectSelectionWithConfirmationPartial", 
                "ConfirmDualActionPartial",
                "DragDropAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            // The high-precision safe entries pair HighPrecisionZoomWithConfirmationPartial, or
            // the dual variant for drag-drop, with the matching HighPrecision confirmation
            // partial.
            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionSafeLeftClickWorkflowName,
                "WiggleMousePositionAction",
                "HighPrecisionZoomWithConfirmationPartial",
                "HighPrecisionConfirmActionPartial",
                "LeftClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionSafeRightClickWorkflowName,
                "HighPrecisionZoomWithConfirmationPartial",
                "HighPrecisionConfirmActionPartial",
                "RightClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionSafeDoubleClickWorkflowName,
                new List<ActivationMethod> { ActivationMethod.Switch },
                "HighPrecisionZoomWithConfirmationPartial",
                "HighPrecisionConfirmActionPartial",
                "DoubleClickAction",
                "AutoHideTaskbarOnlySwitchPartial"));

            definitions.Add(new WorkflowDefinition(
                WorkflowNameDefinitions.HighPrecisionSafeDragDropWorkflowName,
                "HighPrecisionZoomPartialWithoutClickMarker",
                "HighPrecisionDualZoomWithConfirmationPartial",
                "HighPrecisionConfirmDualActionPartial",
                "DragDropAction",
                "AutoHideTaskbarOnlySwitchPartial"));

			// Returned as IEnumerable and stored in the field; nothing in the reader adds to the
			// list afterwards.
			return definitions;
        }
    }
}
