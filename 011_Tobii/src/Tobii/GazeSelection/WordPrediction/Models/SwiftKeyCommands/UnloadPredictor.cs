/*
 * Removes every character map from the session predictor's input mapping, which undoes earlier
 * LoadPredictor calls, and logs it.
 */
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class UnloadPredictor : CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            context.Session.Predictor.InputMapping.removeAllCharacterMaps();
            Logger.Log("Successfully unloaded Predictor InputMapping for All Character Maps");
        }
    }
}
