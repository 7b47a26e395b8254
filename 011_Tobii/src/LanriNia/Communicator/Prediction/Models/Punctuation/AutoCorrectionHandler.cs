/*
 * Applies punctuation auto-correction to a target window. The prediction context turns the
 * existing input plus the newly added text into correction steps, and NeedAutoCorrect decides
 * whether they should run. DoCorrection then replays them as backspaces and writes, and writes
 * nothing when it returns false. A DumbMode step sets a flag that persists across calls and blocks
 * correction until added text ends with a space.
 */
using System;
using System.Globalization;
using Tobii.GazeSelection.WordPrediction.Models;
using Tobii.GazeSelection.WordPrediction.Models.Punctuation;
using ZalreRia.SharedComponents.WordPrediction;

namespace LanriNia.Communicator.Prediction.Models.Punctuation {
    internal class AutoCorrectionHandler : IAutoCorrectionHandler {
        private readonly ISwiftKeyPredictionContext _context;
        /// <summary>
        /// Set by a DumbMode step; while true, NeedAutoCorrect rejects any added text not ending in
        /// a space.
        /// </summary>
        private bool _dumbMode;

        public AutoCorrectionHandler(ISwiftKeyPredictionContext context) {
            _context = context;
        }

        public bool DoCorrection(string input, string added, ITargetWindow targetWindow, bool isPrediction) {
            var autoCorrectActions = _context.GenerateAutoCorrectionSteps(input + added);
            if (autoCorrectActions == null) {
                return false;
            }

            if (!NeedAutoCorrect(autoCorrectActions, input, added, targetWindow.ShouldMakeUppercaseOnEmptyContext())) {
                // When no correction runs, dumb mode ends on a trailing space or newline, or
                // whenever the text came from a prediction; otherwise it carries over to the next
                // call.
                if (ShouldRevertDumbMode(added) || isPrediction) {
                    _dumbMode = false;
                }

                return false;
            }

            // Cleared before replay so that only a DumbMode step in this list re-arms it for the
            // next call.
            _dumbMode = false;

            // Steps run in list order, e.g. [Backspace, InsFocus, InsSpace] with added "," removes
            // the preceding character, writes "," and then a space.
            foreach (var action in autoCorrectActions) {
                switch (action) {
                    case CorrectPunctuationActionType.Backspace:
                        targetWindow.Backspace();
                        break;

                    case CorrectPunctuationActionType.InsSpace:
                    case CorrectPunctuationActionType.InsLanguageSpecificSpace:
                        targetWindow.Write(" ");
                        break;

                    case CorrectPunctuationActionType.InsFocus:
                        targetWindow.Write(added);
                        break;

                    case CorrectPunctuationActionType.InsFocusUppercase:
                        targetWindow.Write(added.ToUpper(CultureInfo.CurrentCulture));
                        break;

                    case CorrectPunctuationActionType.DumbMode:
                        _dumbMode = true;
                        break;
                }
            }
            return true;
        }

        private bool ShouldRevertDumbMode(string added) {
            return _dumbMode && (IsLastCharacterIsSpace(added) || IsNewLine(added));
        }
        
        private bool IsLastCharacterIsSpace(string text) {
            return !String.IsNullOrEmpty(text) && text.EndsWith(" ", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsNewLine(string text) {
            return !String.IsNullOrEmpty(text) && text.EndsWith("\n", StringComparison.OrdinalIgnoreCase);
        }

        private bool NeedAutoCorrect(CorrectPunctuationActionType[] autoCorrectActions, string context, string added, bool shouldMakeUppercaseOnEmptyContext) {
            if (string.IsNullOrEmpty(context + added)) {
                return false;
            }

            if (_dumbMode && !IsLastCharacterIsSpace(added)) {
                return false;
            }

            if (autoCorrectActions == null || autoCorrectActions.Length == 0) {
                return false;
            }

            // With blank existing text, a lone uppercase step is dropped when the window does not
            // want capitals on empty context.
            if (!shouldMakeUppercaseOnEmptyContext && string.IsNullOrEmpty(context.Trim()) && autoCorrectActions.Length == 1 && autoCorrectActions[0] == CorrectPunctuationActionType.InsFocusUppercase)
            {
                return false;
            }

            // Only single-character additions are corrected; a multi-character added string is
            // left alone.
            if (!string.IsNullOrEmpty(added) && added.Length > 1) {
                return false;
            }

            // A lone InsFocus would only write the added text unchanged, so it counts as no
            // correction.
            if (autoCorrectActions.Length == 1 && autoCorrectActions[0] == CorrectPunctuationActionType.InsFocus) {
                return false;
            }

            return true;
        }
    }
}
