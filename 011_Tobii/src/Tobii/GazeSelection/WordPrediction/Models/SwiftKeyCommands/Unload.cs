/*
 * Unloads from the session the model set described by the file named in the argument, logs it, and
 * then disposes the description. GetModelSetDescription is virtual so a subclass can supply the
 * description another way.
 */
using System.Globalization;
using TouchType.TextPrediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class Unload : CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            using (var description = GetModelSetDescription(arguments))
            {
                context.Session.Unload(description);
                Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully unloaded prediction dictionary for {0}", arguments));
            }
        }

        protected virtual ModelSetDescription GetModelSetDescription(string arguments)
        {
            return ModelSetDescription.FromFile(arguments);
        }
    }
}
