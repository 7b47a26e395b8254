/*
 * Removes the punctuator rules whose ID is the language-pack string passed as the argument, then
 * logs that string.
 */
using System.Globalization;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class UnloadPunctuation : CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string languagePack)
        {
            context.Session.Punctuator.RemoveRulesWithID(languagePack);
            Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully unloaded punctuation rules for \"{0}\" language pack", languagePack));
        }
    }
}
