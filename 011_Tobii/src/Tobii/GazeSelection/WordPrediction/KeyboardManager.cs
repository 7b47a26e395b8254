/*
 * Writes typed characters and chosen predictions into a target window, then trains the prediction
 * engine and refreshes suggestions from the window's updated context. Behaviour splits on
 * language: for locales in the no-space set, no space is appended after a prediction and the whole
 * verbatim input is erased before writing. In that case a space is also put before the current
 * input when asking for predictions. With auto-correction on, writing goes first through the
 * correction handler, with a plain write as fallback. Writes run inside a CorrectionScope, which
 * PredictionHandler checks so that it skips its own prediction updates while one is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.GazeSelection.WordPrediction.Models;
using Tobii.GazeSelection.WordPrediction.Models.Punctuation;
using ZalreRia.SharedComponents.WordPrediction;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction
{
    internal class KeyboardManager : IKeyboardManager
    {
        private IPrediction _prediction;
        private IPredictionOptions _options;
        private IAutoCorrectionHandler _correctionHandler;
        /// <summary>
        /// Locale codes checked against CurrentLanguage by HasSpaceBetweenWords with the default,
        /// case-sensitive comparer. Any other value counts as space-separated, and so does a null
        /// CurrentLanguage, because the lookup returns false.
        /// </summary>
        private readonly HashSet<string> _languageWithoutSpaceBetweenWords = new HashSet<string>
        {
            "ja_JP",
            "zh_CN",
            "zh_TW",
            "zh_HK"
        };
        /// <summary>
        /// Makes Dispose(bool) act only once; later calls find it set and do nothing.
        /// </summary>
        private bool _disposed;

        internal KeyboardManager(IPrediction prediction, IPredictionOptions options, IAutoCorrectionHandler correctionHandler)
        {
            _prediction = prediction;
            _options = options;
            _correctionHandler = correctionHandler;
        }

        public IPrediction Prediction
        {
            get { return _prediction; }
        }

        /// <summary>
        /// Read on every write and prediction request, so changing it switches spacing behaviour at
        /// once.
        /// </summary>
        public string CurrentLanguage { get; set; }

        /// <summary>
        /// The order matters: the partial word is removed, the prediction is written, and then the
        /// context is read. Only then is the input cleared, the engine trained and new predictions
        /// built, so training and prediction both see the completed word.
        /// </summary>
        public void WritePredictedText(string predictText, ITargetWindow targetWindow)
        {
            using (new CorrectionScope())
            {
                // For spaced languages the engine decides how many characters to backspace and
                // what text replaces them; otherwise the whole verbatim input is erased and the
                // prediction is kept unchanged.
                predictText = CorrectCurrentVerbatimInputAndContext(predictText, targetWindow, targetWindow.Context);
                if (_options.AutoCorrect)
                {
                    WriteWithCorrection(targetWindow.Context, predictText, targetWindow, true);
                }
                else
                {
                    if (HasSpaceBetweenWords())
                    {
                        // The trailing space makes the context end in a space, which
                        // TrainPrediction needs before it trains; for example "hello" is written
                        // as "hello ".
                        predictText = predictText + " ";
                    }
                    targetWindow.Write(predictText);
                }

                var context = targetWindow.Context;
                
                // The word is now committed, so the verbatim buffer is reset before the next
                // keystroke.
                targetWindow.ClearCurrentVerbatimInput();

                // A null input means nothing is stripped from the context before training.
                TrainPrediction(context, null);

                // The lowercase request is the inverse of the window's uppercase-on-empty-context
                // rule.
                GenerateNewPredictions(context, null, !targetWindow.ShouldMakeUppercaseOnEmptyContext());
            }
        }

        /// <summary>
        /// Writes a typed character but does not refresh predictions; PreprocessText does that
        /// afterwards. Training gets the current verbatim input so that, for no-space languages,
        /// the unfinished word is stripped first.
        /// </summary>
        public void WriteText(string inputText, ITargetWindow targetWindow)
        {
            using (new CorrectionScope())
            {
                if (_options.AutoCorrect)
                {
                    WriteWithCorrection(targetWindow.Context, inputText, targetWindow, false);
                }
                else
                {
                    targetWindow.Write(inputText);
                }

                string context = targetWindow.Context;
                TrainPrediction(context, targetWindow.CurrentVerbatimInput);
            }
        }

        /// <summary>
        /// The lowercase flag is only true when the caller asks for it and the context has no space
        /// yet, that is, while the first word is being typed. For a null or empty context the flag
        /// stays false and the context goes through unchanged. For no-space languages a separator
        /// is added: context "ABCxy" with input "xy" becomes "ABC xy", and "ABC" with no input
        /// becomes "ABC ".
        /// </summary>
        public void GenerateNewPredictions(string context, string currentVerbatimInput, bool onlyLowercaseOnEmptyContext)
        {
            var lowercaseOnEmptyContext = false;
            if (!String.IsNullOrEmpty(context))
            {
                lowercaseOnEmptyContext = onlyLowercaseOnEmptyContext && !context.Contains(" ");

                if (!HasSpaceBetweenWords())
                {
                    context = AddSpaceBeforeCurrentVerbatimInput(context, currentVerbatimInput);
                }
            }
            _prediction.GenerateNewPredictions(context, lowercaseOnEmptyContext);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing it releases the prediction engine and drops all references. On the
        /// finalizer path (disposing false) it only records the disposed state.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_prediction != null)
                    {
                        _prediction.Dispose();
                    }
                    _prediction = null;
                    _options = null;
                    _correctionHandler = null;
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// DoCorrection returns true when it has already written the text itself. Otherwise the
        /// text is written as given, and a trailing space is added only for predictions in spaced
        /// languages; typed characters never get one.
        /// </summary>
        protected virtual void WriteWithCorrection(string context, string addedText, ITargetWindow targetWindow, bool isPrediction)
        {
            var handled = _correctionHandler.DoCorrection(context, addedText, targetWindow, isPrediction);

            if (!handled)
            {
                var text = addedText;
                if (isPrediction && HasSpaceBetweenWords())
                {
                    text = text + " ";
                }
                targetWindow.Write(text);
            }
        }

        /// <summary>
        /// Puts a space between the earlier context and the current verbatim input, or appends a
        /// space when there is no input.
        /// </summary>
        private static string AddSpaceBeforeCurrentVerbatimInput(string context, string currentVerbatimInput)
        {
            if (!String.IsNullOrEmpty(currentVerbatimInput))
            {
                var contextWithoutInputText = GetContextWithoutCurrentVerbatimInput(context, currentVerbatimInput);
                context = contextWithoutInputText + " " + currentVerbatimInput;
            }
            else
            {
                context = context + " ";
            }
            return context;
        }

        /// <summary>
        /// Assumes the context ends with the verbatim input and cuts by length only, without
        /// checking the characters. The input must not be longer than the context, or Substring
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetContextWithoutCurrentVerbatimInput(string context, string currentVerbatimInput)
        {
            return context.Substring(0, context.Length - currentVerbatimInput.Length);
        }

        private bool HasSpaceBetweenWords()
        {
            var hasSpaceBetweenWords = !_languageWithoutSpaceBetweenWords.Contains(CurrentLanguage);
            return hasSpaceBetweenWords;
        }

        private string CorrectCurrentVerbatimInputAndContext(string predictedText, ITargetWindow targetWindow, string context)
        {
            if (HasSpaceBetweenWords())
            {
                
                var correction = _prediction.GetPredictionItemCorrection(context, predictedText);
                for (int i = 0; i < correction.NumberOfCharactersToRemove; i++)
                {
                    targetWindow.Backspace();
                }
                predictedText = correction.TextToWrite;
            }
            else
            {
                // The backspace count is the length of the verbatim input, so exactly the
                // unfinished characters are removed.
                var currentVerbatimInputLength = targetWindow.CurrentVerbatimInput.Length;
                for (int i = 0; i < currentVerbatimInputLength; i++)
                {
                    targetWindow.Backspace();
                }
            }
            return predictedText;
        }

        /// <summary>
        /// In spaced languages it trains only after a completed word: "hello wor" is skipped, while
        /// "hello world " is trained. In no-space languages it always trains, first removing any
        /// unfinished input, so context "ABCxy" with input "xy" trains on "ABC".
        /// </summary>
        private void TrainPrediction(string context, string currentVerbatimInput)
        {
            if (context.EndsWith(" ", StringComparison.Ordinal)
                || !HasSpaceBetweenWords())
            {
                if (!HasSpaceBetweenWords() && !String.IsNullOrEmpty(currentVerbatimInput))
                {
                    context = GetContextWithoutCurrentVerbatimInput(context, currentVerbatimInput);
                }

                _prediction.TrainPrediction(context);
            }
        }
    }
}
