/*
 * Command that treats its arguments as a file path, builds a model set description from that file,
 * loads it into the context's session and logs the path on success.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using TouchType.TextPrediction;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    /// <summary>
    /// Loads a dictionary from a specified path
    /// </summary>
    internal class Load : CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            // The using block disposes the description after loading even if Load throws. A throw
            // also skips the log line, so it is written only on success.
            using (ModelSetDescription set = GetModelSetDescription(arguments))
            {
                context.Session.Load(set);
                Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully loaded prediction dictionary from {0}", arguments));
            }
        }

		/// <summary>
		/// Virtual, so a derived command can build the description another way. Execute disposes
		/// whatever this returns.
		/// </summary>
		protected virtual ModelSetDescription GetModelSetDescription(string arguments)
		{
			return ModelSetDescription.FromFile(arguments);
		}
    }
}
