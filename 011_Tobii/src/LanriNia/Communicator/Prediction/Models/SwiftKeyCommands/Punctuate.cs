/*
 * Asks the session punctuator what to do after the last typed character and stores the resulting
 * actions in Result. The input is split into the text already present and the one character just
 * added. The top entry of the context's current predictions is passed along, or an empty string
 * when there is none. The punctuator's actions are mapped to the application's action types, and
 * focus insertion is marked upper case when the text starts a sentence. The helper methods are
 * virtual, so subclasses can replace how predictions, punctuation and sentence starts are
 * obtained.
 */
using System;
using System.Linq;
using TouchType.TextPrediction;
using Tobii.GazeSelection.WordPrediction.Models;
using Tobii.GazeSelection.WordPrediction.Models.Punctuation;
using PunctuatorAction = TouchType.TextPrediction.Punctuator.Action;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    internal class Punctuate : CommandWithResult<CorrectPunctuationActionType[]>
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            // Result stays null for empty input or when the punctuator returns null.
            Result = null;
            if (!string.IsNullOrEmpty(arguments))
            {
                // Example: "Hi," gives existing "Hi" and added ",".
                var existing = arguments.Substring(0, arguments.Length - 1);
                var added = arguments.Substring(arguments.Length - 1);

                var prediction = GetTopPrediction(context);
                var result = PunctuateText(context, existing, added, prediction);
                var isSentenceInitial = GetIsSentenceInitial(context, arguments);
                if (result != null)
                {
                    var actionTypes = result.Select(a => ConvertActiontype(a, isSentenceInitial)).ToList();
                    Result = actionTypes.ToArray();
                }
            }
        }

        protected virtual bool GetIsSentenceInitial(ISwiftKeyPredictionContext context, string text)
        {
            // Continuous search never reports a sentence start. Otherwise the result is true only
            // when the current word is a single lower-case character and the context before it is
            // sentence-initial, as after typing "t" at the start of a sentence.
            if (context.SearchType == PredictionSearchType.Continuous)
            {
                return false;
            }
            var currentContext = context.Session.Tokenizer.SplitContextCurrentWord(text, 6);
            return currentContext.CurrentWord.Length == 1 &&
                   context.Session.SentenceSegmenter.IsSentenceInitial(currentContext.Context) &&
                   char.IsLower(currentContext.CurrentWord[0]);
        }

        protected virtual string GetTopFullPrediction(ISwiftKeyPredictionContext context)
        {
            return context.Predictions[0].FullPrediction;
        }

        protected virtual PunctuatorAction[] PunctuateText(ISwiftKeyPredictionContext context, string existing, string added, string prediction)
        {
            return context.Session.Punctuator.Punctuate(existing, added, prediction);
        }

        private CorrectPunctuationActionType ConvertActiontype(PunctuatorAction actiontype, bool isSentenceInitial)
        {
            switch (actiontype)
            {
                case PunctuatorAction.BACKSPACE:
                    return CorrectPunctuationActionType.Backspace;
                case PunctuatorAction.DUMB_MODE:
                    return CorrectPunctuationActionType.DumbMode;
                case PunctuatorAction.INS_FOCUS:
                    if (isSentenceInitial)
                    {
                        return CorrectPunctuationActionType.InsFocusUppercase;
                    }
                    return CorrectPunctuationActionType.InsFocus;
                case PunctuatorAction.INS_LANGUAGE_SPECIFIC_SPACE:
                    return CorrectPunctuationActionType.InsLanguageSpecificSpace;
                case PunctuatorAction.INS_PREDICTION:
                    return CorrectPunctuationActionType.InsPrediction;
                // Any action not listed above becomes a plain space insertion.
                default:
                    return CorrectPunctuationActionType.InsSpace;
            }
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
