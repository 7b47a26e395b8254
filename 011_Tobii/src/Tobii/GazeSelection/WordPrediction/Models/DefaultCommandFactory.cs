/*
 * Builds a new command object for each prediction operation the context performs, so every call
 * returns a fresh instance that the caller runs once and disposes. Most commands take no
 * constructor data and get their input later through the arguments string passed to Run. The
 * dynamic-model commands carry a directory and an n-gram order. Only the clear command receives
 * the directory wrapper held from construction. Prediction is the one place a choice is made: the
 * search type picks a language-specific command.
 */
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using Tobii.GazeSelection.WordPrediction.Models.Punctuation;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models
{
    internal class DefaultCommandFactory: ICommandFactory
    {
        /// <summary>
        /// Kept only to hand to ClearTrainedPrediction, which lists the user's files through it.
        /// </summary>
        private readonly IDirectoryWrapper _directoryWrapper;
        public DefaultCommandFactory(IDirectoryWrapper directoryWrapper)
        {
           _directoryWrapper = directoryWrapper;
        }
        public CommandBase GetLoadCommand()
        {
            return new Load();
        }

        public CommandBase GetLoadDynamicModelsCommand(string directory, int order)
        {
            return new LoadDynamicModels(directory, order);
        }

        public CommandBase GetLoadPunctuationCommand()
        {
            return new LoadPunctuation();
        }

        public CommandBase GetLoadPredictorCommand()
        {
            return new LoadPredictor();
        }

        public CommandWithResult<IPredictionItem[]> GetPredictCommand(int predictionsCount, CapitalizationHint capitalization, bool onlyLowerCase, VerbatimMode verbatimMode, PredictionSearchType searchType)
        {
            // Japanese and the three Chinese types are checked first; any other type, e.g.
            // English, falls through to the general Predict. Predict is the only command given the
            // capitalization, lower-case and verbatim options. PredictJapanese keeps only the
            // count and PredictChinese only the type, so those options have no effect for those
            // languages.
            if (searchType.Equals(PredictionSearchType.Japanese))
            {
                return new PredictJapanese(predictionsCount);
            }
            if (searchType.Equals(PredictionSearchType.ChineseSimplified))
            {
                return new PredictChinese(PredictionSearchType.ChineseSimplified);
            }
            if (searchType.Equals(PredictionSearchType.ChineseTraditionalTaiwan))
            {
                return new PredictChinese(PredictionSearchType.ChineseTraditionalTaiwan);
            }
            if (searchType.Equals(PredictionSearchType.ChineseTraditionalHongKong))
            {
                return new PredictChinese(PredictionSearchType.ChineseTraditionalHongKong);
            }
            return new Predict(predictionsCount, capitalization, onlyLowerCase, verbatimMode);
        }

        public CommandWithResult<CorrectPunctuationActionType[]> GetPunctuateCommand()
        {
            return new Punctuate();
        }

        public CommandBase GetTrainPredictionCommand()
        {
            return new TrainPrediction();
        }

        public CommandBase GetTrainerWriteCommand()
        {
            return new TrainerWrite();
        }

        public CommandBase GetUnloadCommand()
        {
            return new Unload();
        }

        public CommandBase GetUnloadDynamicModelsCommand(string directory, int order)
        {
            return new UnloadDynamicModels(directory, order);
        }

        public CommandBase GetUnloadPredictorCommand()
        {
            return new UnloadPredictor();
        }

        public CommandBase GetUnloadPunctuationCommand()
        {
            return new UnloadPunctuation();
        }

        public CommandBase GetClearTrainedPredictionCommand()
        {
            return new ClearTrainedPrediction(_directoryWrapper);
        }
    }
}
