// Part of the stand-in for the SwiftKey SDK (TouchType.TextPrediction): one n-gram model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Counts how often each word follows each context of up to Order - 1 words, read from a word
    /// list or text file or learned from typed text.
    /// </summary>
    internal sealed class LanguageModel
    {
        internal const int DefaultOrder = 3;
        private const double Backoff = 0.4;

        /// <summary>
        /// Per context length: context (lower case words joined by spaces) to word to count.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, int>>[] _counts;

        internal LanguageModel(ModelSetDescription description, string file, IEnumerable<string> tags)
        {
            Description = description;
            File = file;
            Tags = tags.ToArray();
            _counts = Enumerable.Range(0, Math.Max(1, description.Order))
                .Select(i => new Dictionary<string, Dictionary<string, int>>(StringComparer.Ordinal)).ToArray();
        }

        internal ModelSetDescription Description { get; private set; }

        internal string File { get; private set; }

        internal string[] Tags { get; private set; }

        internal static LanguageModel Read(ModelSetDescription description, string file)
        {
            var tags = description.IsDynamic ? description.Tags : description.Tags.Concat(new[] { Path.GetFileNameWithoutExtension(file) });
            var model = new LanguageModel(description, file, tags);
            if (!System.IO.File.Exists(file))
            {
                return model;
            }

            var lineNumber = 0;
            foreach (var line in System.IO.File.ReadLines(file, Encoding.UTF8))
            {
                lineNumber++;
                if (description.IsDynamic ? !model.ReadCount(line) : !model.ReadWordListLine(line))
                {
                    SwiftKeySDK.Write(LogLevel.ERROR, string.Format(CultureInfo.InvariantCulture, "Formatting error in {0} at line {1}", file, lineNumber));
                }
            }

            return model;
        }

        /// <summary>
        /// Learns the words of the terms in order; a sentence end starts a new context and other
        /// punctuation is skipped.
        /// </summary>
        internal void Learn(IEnumerable<string> terms)
        {
            var context = new List<string>();
            foreach (var term in terms)
            {
                if (!Tokenizer.IsWordCharacter(term[0]))
                {
                    if (SentenceSegmenter.SentenceEnds.IndexOf(term[0]) >= 0)
                    {
                        context.Clear();
                    }

                    continue;
                }

                for (var length = 0; length <= Math.Min(context.Count, _counts.Length - 1); length++)
                {
                    Add(Key(context, length), term, 1);
                }

                context.Add(term);
            }
        }

        /// <summary>
        /// Adds to the scores every word that follows the context and starts with one of the
        /// prefixes; the longest known context counts most.
        /// </summary>
        internal void Score(IList<string> context, ICollection<string> prefixes, IDictionary<string, double> scores)
        {
            var weight = 1.0;
            for (var length = Math.Min(context.Count, _counts.Length - 1); length >= 0; length--)
            {
                Dictionary<string, int> next;
                if (!_counts[length].TryGetValue(Key(context, length), out next))
                {
                    continue;
                }

                double total = next.Values.Sum();
                foreach (var word in next.Where(w => prefixes.Any(p => w.Key.StartsWith(p, StringComparison.OrdinalIgnoreCase))))
                {
                    double score;
                    scores.TryGetValue(word.Key, out score);
                    scores[word.Key] = score + weight * word.Value / total;
                }

                weight *= Backoff;
            }
        }

        internal void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            var lines = _counts.SelectMany(level => level.SelectMany(context => context.Value.Select(word =>
                string.Join("\t", context.Key, word.Key, word.Value.ToString(CultureInfo.InvariantCulture)))));
            System.IO.File.WriteAllLines(File, lines, Encoding.UTF8);
        }

        /// <summary>
        /// A line "word TAB count" counts the word; any other line is text to learn from.
        /// </summary>
        private bool ReadWordListLine(string line)
        {
            var parts = line.Split('\t');
            int count;
            if (parts.Length == 2 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
            {
                Add(string.Empty, parts[0].Trim(), count);
                return count > 0 && parts[0].Trim().Length > 0;
            }

            Learn(Tokenizer.Terms(line).Concat(new[] { "." }));
            return true;
        }

        /// <summary>
        /// A learned line is "context TAB word TAB count".
        /// </summary>
        private bool ReadCount(string line)
        {
            var parts = line.Split('\t');
            int count;
            if (parts.Length != 3 || parts[1].Length == 0 || !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out count)
                || (parts[0].Length == 0 ? 0 : parts[0].Split(' ').Length) >= _counts.Length)
            {
                return false;
            }

            Add(parts[0], parts[1], count);
            return true;
        }

        private void Add(string context, string word, int count)
        {
            var level = _counts[context.Length == 0 ? 0 : context.Split(' ').Length];
            Dictionary<string, int> next;
            if (!level.TryGetValue(context, out next))
            {
                level[context] = next = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            }

            int current;
            next.TryGetValue(word, out current);
            next[word] = current + count;
        }

        private static string Key(IList<string> context, int length)
        {
            return string.Join(" ", context.Skip(context.Count - length).Select(w => w.ToLowerInvariant()));
        }
    }
}
