/*
 * Loads a model set, built from the path given as arguments, into the context's session and logs
 * that path.
 */
using System.Globalization;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    /// <summary>
    /// Loads the swift key prediction resources from given path.
    /// </summary>
    internal class Load: CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            // The description lives only for this call and is disposed after Load returns;
            // GetModelSetDescription is virtual so a subclass can supply it differently.
            using (var description = GetModelSetDescription(arguments))
            {
                context.Session.Load(description);
                Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully loaded prediction dictionary from {0}", arguments));
            }
        }

        protected virtual ModelSetDescription GetModelSetDescription(string arguments)
        {
            return ModelSetDescription.FromFile(arguments);
        }
    }
}
