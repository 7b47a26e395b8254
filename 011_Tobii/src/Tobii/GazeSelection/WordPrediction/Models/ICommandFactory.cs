/*
 * Declares the factory that yields each engine command the prediction layer runs: loading and
 * unloading language models, dynamic models, punctuation rules and predictor input mappings, plus
 * predicting, punctuating, training, writing and clearing trained data. Commands that return data
 * are CommandWithResult of predictions or punctuation steps, and the rest are plain CommandBase.
 */
using Tobii.GazeSelection.WordPrediction.Models.Punctuation;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands;
using ZalreRia.SharedComponents.WordPrediction.Models.Prediction;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models
{
    internal interface ICommandFactory
    {
        CommandBase GetLoadCommand();

        /// <summary>
        /// The directory and n-gram order identify one dynamic model, and the matching unload
        /// command takes the same pair.
        /// </summary>
        CommandBase GetLoadDynamicModelsCommand(string directory, int order);

        CommandBase GetLoadPunctuationCommand();

        CommandBase GetLoadPredictorCommand();
        
        CommandWithResult<IPredictionItem[]> GetPredictCommand(int predictionsCount, CapitalizationHint capitalization, bool onlyLowerCase, VerbatimMode verbatimMode, PredictionSearchType searchType);

        CommandWithResult<CorrectPunctuationActionType[]> GetPunctuateCommand();
        
        CommandBase GetTrainPredictionCommand();

        CommandBase GetTrainerWriteCommand();

        CommandBase GetUnloadCommand();

        CommandBase GetUnloadDynamicModelsCommand(string directory, int order);

        CommandBase GetUnloadPredictorCommand();

        CommandBase GetUnloadPunctuationCommand();

        CommandBase GetClearTrainedPredictionCommand();
    }
}
