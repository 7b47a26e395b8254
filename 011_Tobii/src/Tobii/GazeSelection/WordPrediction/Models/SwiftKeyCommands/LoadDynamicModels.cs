/*
 * Loads an adaptive dynamic n-gram model set, stored in a directory, into the context's session
 * and logs its order and location.
 */
using System.Globalization;
using System.Linq;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    /// <summary>
    /// Loads dynamic models from given directory.
    /// </summary>
    internal class LoadDynamicModels: CommandBase
    {
        /// <summary>
        /// Directory and order come from the constructor; Execute ignores its arguments string, so
        /// callers pass string.Empty.
        /// </summary>
        private readonly string _directory;
        private readonly int _order;
        public LoadDynamicModels(string directory, int order)
        {
            _directory = directory;
            _order = order;
        }
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            // No tags are given. The context passes an order of 4, which is logged as a 4-gram
            // model in the user directory.
            using (var description = ModelSetDescription.DynamicWithFile(_directory, _order, Enumerable.Empty<string>(),
                ModelSetDescription.DynamicModelType.Adaptive))
            {
                context.Session.Load(description);
            }

            Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully added {0}-gram model in \"{1}\"",
                    _order, _directory));
        }
    }
}
