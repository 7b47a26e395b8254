/*
 * Unloads one dynamic model identified by the directory and n-gram order fixed at construction;
 * the execute argument is ignored. The description is built with an empty tag list and the UNIQUE
 * dynamic type and is disposed once the session has unloaded it. The order and directory are then
 * logged.
 */
using System.Collections.Generic;
using System.Globalization;
using TouchType.TextPrediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class UnloadDynamicModels : CommandBase
    {
        private readonly string _directory;
        private readonly int _order;

        public UnloadDynamicModels(string directory, int order)
        {
            _directory = directory;
            _order = order;
        }

        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            using (var description = ModelSetDescription.DynamicWithFile(_directory, _order, new List<string>(), ModelSetDescription.DynamicModelType.UNIQUE))
            {
                context.Session.Unload(description);
            }

            Logger.Log(string.Format(CultureInfo.InvariantCulture, "Successfully unloaded {0}-gram model in \"{1}\"", _order, _directory));
        }
    }
}
