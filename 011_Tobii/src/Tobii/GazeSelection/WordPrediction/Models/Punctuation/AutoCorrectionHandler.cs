/*
 * Turns the punctuation steps from the prediction context into edits on a target window.
 * DoCorrection asks the context for steps over the existing input plus the newly added text. It
 * skips cases that need no correction and otherwise replays each step as a backspace or a write. A
 * dumb-mode flag kept across calls suppresses corrections until a space, a newline or a prediction
 * ends it.
 */
using System.Globalization;
using Tobii.GazeSelection.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.Punctuation
{
    internal class AutoCorrectionHandler : IAutoCorrectionHandler
    {
        private readonly ISwiftKeyPredictionContext _context;
        /// <summary>
        /// Set by a DumbMode step; while true, corrections are skipped unless the added text ends
        /// in a space.
        /// </summary>
        private bool _dumbMode;

        public AutoCorrectionHandler(ISwiftKeyPredictionContext context)
        {
            _context = context;
        }

        public bool DoCorrection(string input, string added, ITargetWindow targetWindow, bool isPrediction)
        {
            CorrectPunctuationActionType[] autoCorrectActions = _context.GenerateAutoCorrectionSteps(input + added);

            if (autoCorrectActions == null)
            {
                return false;
            }

            bool shouldMakeUppercaseOnEmptyContext = targetWindow.ShouldMakeUppercaseOnEmptyContext();
            if (!NeedAutoCorrect(autoCorrectActions, input, added, shouldMakeUppercaseOnEmptyContext))
            {
                // Even when no correction runs, dumb mode ends once the added text ends in a space
                // or newline, or when the text came from a prediction.
                if (ShouldRevertDumbMode(added) || isPrediction)
                {
                    _dumbMode = false;
                }

                return false;
            }

            // Cleared before replaying, so a DumbMode step in this batch is the only thing that
            // can set it again.
            _dumbMode = false;

            foreach (CorrectPunctuationActionType action in autoCorrectActions)
            {
                // InsPrediction has no case here, so it produces no edit.
                switch (action)
                {
                    case CorrectPunctuationActionType.Backspace:
                        targetWindow.Backspace();
                        break;
                    case CorrectPunctuationActionType.InsSpace:
                        targetWindow.Write(" ");
                        break;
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

        private static bool IsLastCharacterIsSpace(string text)
        {
            return !string.IsNullOrEmpty(text) && text.EndsWith(" ", System.StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsNewLine(string text)
        {
            return !string.IsNullOrEmpty(text) && text.EndsWith("\n", System.StringComparison.OrdinalIgnoreCase);
        }

        private bool ShouldRevertDumbMode(string added)
        {
            return _dumbMode && (IsLastCharacterIsSpace(added) || IsNewLine(added));
        }

        /// <summary>
        /// The checks run in order. For example, added text "abc" (longer than one character) gives
        /// false even when steps exist, and a lone InsFocusUppercase on blank context is dropped
        /// when the window does not want uppercase there.
        /// </summary>
        private bool NeedAutoCorrect(CorrectPunctuationActionType[] autoCorrectActions, string context, string added, bool shouldMakeUppercaseOnEmptyContext)
        {
            if (string.IsNullOrEmpty(context + added))
                return false;

            if (_dumbMode && !IsLastCharacterIsSpace(added))
                return false;

            if (autoCorrectActions == null || autoCorrectActions.Length == 0)
                return false;

           if (!shouldMakeUppercaseOnEmptyContext && string.IsNullOrEmpty(context.Trim()) && autoCorrectActions.Length == 1
                && autoCorrectActions[0] == CorrectPunctuationActionType.InsFocusUppercase)
                return false;

            if (!string.IsNullOrEmpty(added) && added.Length > 1)
                return false;

            // A lone InsFocus would only write the added character unchanged, so it does not count
            // as a correction.
            if (autoCorrectActions.Length == 1
                && autoCorrectActions[0] == CorrectPunctuationActionType.InsFocus)
                return false;

            return true;
        }
    }
}
