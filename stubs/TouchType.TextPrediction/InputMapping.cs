// Stands in for the input mapping of TouchType.TextPrediction.Predictor in the SwiftKey SDK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Character maps that turn typed letters into other characters (e.g. romaji into kana), read
    /// from JSON files of "typed": "written" pairs.
    /// </summary>
    public sealed class InputMapping
    {
        private static readonly Regex Pair = new Regex("\"((?:[^\"\\\\]|\\\\.)*)\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
        private readonly Dictionary<string, string> _map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal InputMapping()
        {
        }

        public void AddCharacterMapFromFile(string path)
        {
            foreach (Match match in Pair.Matches(File.ReadAllText(path, Encoding.UTF8)))
            {
                _map[Regex.Unescape(match.Groups[1].Value)] = Regex.Unescape(match.Groups[2].Value);
            }
        }

        public void removeAllCharacterMaps()
        {
            _map.Clear();
        }

        /// <summary>
        /// The typed text and, when maps are loaded, its mapped form (longest match first), last.
        /// </summary>
        internal IList<string> Forms(string typed)
        {
            var forms = new List<string> { typed };
            if (_map.Count == 0 || typed.Length == 0)
            {
                return forms;
            }

            var longest = _map.Keys.Max(k => k.Length);
            var mapped = new StringBuilder();
            for (var i = 0; i < typed.Length;)
            {
                var length = Math.Min(longest, typed.Length - i);
                while (length > 0 && !_map.ContainsKey(typed.Substring(i, length)))
                {
                    length--;
                }

                mapped.Append(length > 0 ? _map[typed.Substring(i, length)] : typed.Substring(i, 1));
                i += Math.Max(length, 1);
            }

            if (mapped.ToString() != typed)
            {
                forms.Add(mapped.ToString());
            }

            return forms;
        }
    }
}
