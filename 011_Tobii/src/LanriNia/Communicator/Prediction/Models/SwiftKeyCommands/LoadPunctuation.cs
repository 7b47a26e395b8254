/*
 * Command that adds punctuation rules to the session punctuator from the file path given as its
 * argument, and logs the path once the call returns.
 */
using System.Globalization;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    internal class LoadPunctuation : CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string path)
        {
            context.Session.Punctuator.AddRulesFromFile(path);
            Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully added punctuation rules \"{0}\"", path));
        }
    }
}
