/*
 * Command that ignores its arguments. It loads a dynamic model set described by the directory and
 * n-gram order fixed at construction into the context's session, then logs both values.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using TouchType.TextPrediction;
using Tobii.GazeSelection.WordPrediction.Models;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    internal class LoadDynamicModels : CommandBase
    {
        private readonly string _directory;
        private readonly int _order;
        public LoadDynamicModels(string directory, int order)
        {
            _directory = directory;
            _order = order;
        }

        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            // The remaining arguments are an empty string array and the enum's default value. The
            // description is disposed once Load returns.
            using (var description = ModelSetDescription.DynamicWithFile(_directory, _order, new string[0], default(ModelSetDescription.DynamicModelType)))
            {
                context.Session.Load(description);
            }

            // Sits after the using block, so it runs only when Load did not throw.
            Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully added {0}-gram model in \"{1}\"", _order, _directory));
        }
    }
}
