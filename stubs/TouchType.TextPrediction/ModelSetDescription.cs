// Stands in for TouchType.TextPrediction.ModelSetDescription of the SwiftKey SDK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Names a set of models: the word lists (*.txt) of a language pack folder, or a dynamic model
    /// that learns from typed text and is kept in the file dynamic.lm of a folder.
    /// </summary>
    public sealed class ModelSetDescription : IDisposable
    {
        internal const string DynamicFileName = "dynamic.lm";

        public enum DynamicModelType
        {
            UNIQUE,
            Adaptive
        }

        private ModelSetDescription(string source, int order, IEnumerable<string> tags, bool isDynamic)
        {
            Source = Path.GetFullPath(source);
            Order = order;
            Tags = tags.ToArray();
            IsDynamic = isDynamic;
        }

        internal string Source { get; private set; }

        internal int Order { get; private set; }

        internal string[] Tags { get; private set; }

        internal bool IsDynamic { get; private set; }

        /// <summary>
        /// A language pack folder (each *.txt file in it is one model) or a single word list file.
        /// </summary>
        public static ModelSetDescription FromFile(string path)
        {
            return new ModelSetDescription(path, LanguageModel.DefaultOrder, new[] { Path.GetFileName(path.TrimEnd('\\', '/')) }, false);
        }

        public static ModelSetDescription DynamicWithFile(string directory, int order, IEnumerable<string> tags, DynamicModelType type)
        {
            return new ModelSetDescription(Path.Combine(directory, DynamicFileName), order, tags.Concat(new[] { "dynamic" }), true);
        }

        /// <summary>
        /// The files this set reads; a dynamic model has one, which may not exist yet.
        /// </summary>
        internal IEnumerable<string> Files()
        {
            if (IsDynamic || File.Exists(Source))
            {
                return new[] { Source };
            }

            var files = Directory.GetFiles(Source, "*.txt");
            if (files.Length == 0)
            {
                throw new FileNotFoundException("No word lists in " + Source);
            }

            return files.OrderBy(f => f, StringComparer.Ordinal);
        }

        internal bool SameAs(ModelSetDescription other)
        {
            return IsDynamic == other.IsDynamic && string.Equals(Source, other.Source, StringComparison.OrdinalIgnoreCase);
        }

        public void Dispose()
        {
        }
    }
}
