// Stands in for TouchType.TextPrediction.Predictor of the SwiftKey SDK.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Predicts the next word, or completes the current one, from the enabled models.
    /// </summary>
    public sealed class Predictor
    {
        private readonly Session _session;

        internal Predictor(Session session)
        {
            _session = session;
            InputMapping = new InputMapping();
        }

        public InputMapping InputMapping { get; private set; }

        public Prediction[] GetPredictions(Sequence context, TouchHistory history, ResultsFilter filter)
        {
            var typed = history.Text;
            var prefixes = InputMapping.Forms(typed);
            var scores = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            var tags = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var model in _session.EnabledModels)
            {
                var known = new HashSet<string>(scores.Keys, StringComparer.OrdinalIgnoreCase);
                model.Score(context.Terms, prefixes, scores);
                foreach (var word in scores.Keys.Where(w => !known.Contains(w)))
                {
                    tags[word] = model.Tags;
                }
            }

            var total = scores.Values.Sum();
            var capitalize = filter.Capitalization == CapitalizationHint.FIRST || (typed.Length > 0 && char.IsUpper(typed[0]));
            var results = scores.OrderByDescending(s => s.Value).ThenBy(s => s.Key, StringComparer.Ordinal)
                .Take(Math.Max(0, filter.NumberOfResults))
                .Select(s => new Prediction(capitalize ? Capitalize(s.Key) : s.Key, s.Value / total, tags[s.Key]))
                .ToList();

            var verbatim = prefixes.Last();
            var offerVerbatim = filter.VerbatimMode == VerbatimMode.UNIGRAM || results.Count == 0;
            if (verbatim.Length > 0 && offerVerbatim && !results.Any(r => string.Equals(r.FullPrediction, verbatim, StringComparison.OrdinalIgnoreCase)))
            {
                results.Insert(0, new Prediction(verbatim, 0, new[] { "verbatim" }));
                if (filter.NumberOfResults > 0 && results.Count > filter.NumberOfResults)
                {
                    results.RemoveAt(results.Count - 1);
                }
            }

            return results.ToArray();
        }

        private static string Capitalize(string word)
        {
            return char.ToUpper(word[0], CultureInfo.InvariantCulture) + word.Substring(1);
        }
    }
}
