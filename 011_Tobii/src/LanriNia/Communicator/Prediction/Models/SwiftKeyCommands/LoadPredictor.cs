/*
 * Command that loads a character input map into the session predictor's input mapping, using the
 * file path given as its argument, and then logs that path.
 */
using System.Globalization;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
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
