/*
 * Turns the last typed character into punctuation edit steps. The input is split into the existing
 * text and its final character, and the top current prediction (or empty text) is passed along
 * with them. The engine's punctuator then returns raw actions, which are mapped onto
 * CorrectPunctuationActionType. INS_FOCUS becomes the uppercase variant when the typed letter
 * starts a sentence, and Result stays null for empty input or when the punctuator returns nothing.
 */
using System.Linq;
using TouchType.TextPrediction;
using Tobii.GazeSelection.WordPrediction.Models.Prediction;
using Punctuator = TouchType.TextPrediction.Punctuator;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class Punctuate : CommandWithResult<Punctuation.CorrectPunctuationActionType[]>
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            // Reset first so that an early exit leaves null rather than a previous result.
            Result = null;

            if (!string.IsNullOrEmpty(arguments))
            {
                // For example, "Hi." gives existing "Hi" and added ".".
                var existing = arguments.Substring(0, arguments.Length - 1);
                var added = arguments.Substring(arguments.Length - 1);
                var prediction = GetTopPrediction(context);
                var rawActions = PunctuateText(context, existing, added, prediction);
                var isSentenceInitial = GetIsSentenceInitial(context, arguments);

                if (rawActions != null)
                {
                    var actions = rawActions.Select(a => ConvertActiontype(a, isSentenceInitial)).ToList();
                    Result = actions.ToArray();
                }
            }
        }

        /// <summary>
        /// Virtual, like the two lookups below, so a subclass can replace the engine calls.
        /// Japanese, Chinese and Korean never count as sentence-initial. Otherwise the current word
        /// must be a single lowercase character whose context the segmenter marks as a sentence
        /// start.
        /// </summary>
        protected virtual bool GetIsSentenceInitial(ISwiftKeyPredictionContext context, string text)
        {
            if (context.SearchType.Equals(PredictionSearchType.JAPANESE) ||
                context.SearchType.Equals(PredictionSearchType.SIMPLIFIED_CHINESE) ||
                context.SearchType.Equals(PredictionSearchType.TRADITIONAL_CHINESE) ||
                context.SearchType.Equals(PredictionSearchType.KOREAN))
            {
                return false;
            }

            var contextCurrentWord = context.Session.Tokenizer.SplitContextCurrentWord(text, 6);
            return contextCurrentWord.CurrentWord.Length == 1 &&
                context.Session.SentenceSegmenter.IsSentenceInitial(contextCurrentWord.Context) &&
                char.IsLower(contextCurrentWord.CurrentWord[0]);
        }

        protected virtual string GetTopFullPrediction(ISwiftKeyPredictionContext context)
        {
            // Only reached through GetTopPrediction, which has already checked that at least one
            // prediction exists.
            return context.Predictions[0].FullPrediction;
        }

        protected virtual Punctuator.Action[] PunctuateText(ISwiftKeyPredictionContext context, string existing, string added, string prediction)
        {
            return context.Session.Punctuator.Punctuate(existing, added, prediction);
        }

        private static Punctuation.CorrectPunctuationActionType ConvertActiontype(Punctuator.Action actiontype, bool isSentenceInitial)
        {
            switch (actiontype)
            {
                case Punctuator.Action.BACKSPACE:
                    return Punctuation.CorrectPunctuationActionType.Backspace;

                case Punctuator.Action.DUMB_MODE:
                    return Punctuation.CorrectPunctuationActionType.DumbMode;

                case Punctuator.Action.INS_FOCUS:
                    return isSentenceInitial ? Punctuation.CorrectPunctuationActionType.InsFocusUppercase : Punctuation.CorrectPunctuationActionType.InsFocus;

                case Punctuator.Action.INS_LANGUAGE_SPECIFIC_SPACE:
                    return Punctuation.CorrectPunctuationActionType.InsLanguageSpecificSpace;

                case Punctuator.Action.INS_PREDICTION:
                    return Punctuation.CorrectPunctuationActionType.InsPrediction;
            }

            // Any action without its own case falls back to InsSpace.
            return Punctuation.CorrectPunctuationActionType.InsSpace;
        }

        private string GetTopPrediction(ISwiftKeyPredictionContext context)
        {
            var prediction = string.Empty;
            if (context.Predictions != null && context.Predictions.Count > 0)
            {
                prediction = GetTopFullPrediction(context);
            }

            return prediction;
        }
    }
}
