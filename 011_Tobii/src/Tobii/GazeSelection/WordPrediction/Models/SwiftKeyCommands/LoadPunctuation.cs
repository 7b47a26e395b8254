/*
 * Adds punctuation rules from the file at the given path to the session's punctuator, then logs
 * the path.
 */
using System.Globalization;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class LoadPunctuation : CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string path)
        {
            context.Session.Punctuator.AddRulesFromFile(path);
            Logger.Log(string.Format(
                CultureInfo.InvariantCulture, "Successfully added punctuation rules \"{0}\"", path));
        }
    }
}
