/*
 * Adds the character map file at the given path to the session predictor's input mapping, then
 * logs the path.
 */
using System.Globalization;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class LoadPredictor : CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string path)
        {
            context.Session.Predictor.InputMapping.AddCharacterMapFromFile(path);
            Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully added Predictor InputMapping \"{0}\"", path));
        }
    }
}
