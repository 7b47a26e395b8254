// Stands in for TouchType.TextPrediction.Punctuator of the SwiftKey SDK.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Works out how to correct the spacing around a character just typed, from rule files of the
    /// form { "id": "en", "attach-left": ".,!?;:", "space-before": "" }: attach-left marks follow a
    /// word without a space and are followed by one; space-before marks get a language-specific
    /// space in front.
    /// </summary>
    public sealed class Punctuator
    {
        private readonly List<Rules> _rules = new List<Rules>();

        public enum Action
        {
            INS_FOCUS,
            INS_SPACE,
            INS_LANGUAGE_SPECIFIC_SPACE,
            INS_PREDICTION,
            BACKSPACE,
            DUMB_MODE
        }

        internal Punctuator()
        {
        }

        /// <summary>
        /// Rules are known by their "id", or by their file path when they have none; adding the same
        /// id again replaces them.
        /// </summary>
        public void AddRulesFromFile(string path)
        {
            var text = File.ReadAllText(path, Encoding.UTF8);
            var rules = new Rules
            {
                Id = Value(text, "id") ?? Path.GetFullPath(path),
                Path = Path.GetFullPath(path),
                AttachLeft = Value(text, "attach-left") ?? string.Empty,
                SpaceBefore = Value(text, "space-before") ?? string.Empty
            };
            RemoveRulesWithID(rules.Id);
            _rules.Add(rules);
        }

        /// <summary>
        /// Removes the rules with this id, or those read from files matching it as a path pattern.
        /// </summary>
        public void RemoveRulesWithID(string id)
        {
            var pattern = new Regex("^" + Regex.Escape(id).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
            _rules.RemoveAll(r => r.Id == id || pattern.IsMatch(r.Path));
        }

        /// <summary>
        /// The steps that write the added character: INS_FOCUS writes it, BACKSPACE removes the
        /// character before, the spaces are written as such, and DUMB_MODE asks for no corrections
        /// until the next space.
        /// </summary>
        public Action[] Punctuate(string existing, string added, string prediction)
        {
            existing = existing ?? string.Empty;
            var c = string.IsNullOrEmpty(added) ? ' ' : added[0];
            var attachLeft = string.Concat(_rules.Select(r => r.AttachLeft));
            var spaceBefore = string.Concat(_rules.Select(r => r.SpaceBefore));
            var last = existing.Length > 0 ? existing[existing.Length - 1] : ' ';
            var beforeLast = existing.Length > 1 ? existing[existing.Length - 2] : ' ';
            var afterPunctuation = last == ' ' && attachLeft.IndexOf(beforeLast) >= 0;

            if (c == ' ' && afterPunctuation)
            {
                return new[] { Action.BACKSPACE, Action.INS_FOCUS };
            }

            if (spaceBefore.IndexOf(c) >= 0 && c != ' ')
            {
                return Tokenizer.IsWordCharacter(last)
                    ? new[] { Action.INS_LANGUAGE_SPECIFIC_SPACE, Action.INS_FOCUS, Action.INS_SPACE }
                    : new[] { Action.INS_FOCUS, Action.INS_SPACE };
            }

            if (attachLeft.IndexOf(c) >= 0 && c != ' ')
            {
                if (afterPunctuation)
                {
                    return new[] { Action.BACKSPACE, Action.INS_FOCUS, Action.DUMB_MODE };
                }

                if (last == ' ' && Tokenizer.IsWordCharacter(beforeLast))
                {
                    return new[] { Action.BACKSPACE, Action.INS_FOCUS, Action.INS_SPACE };
                }

                if (Tokenizer.IsWordCharacter(last))
                {
                    return new[] { Action.INS_FOCUS, Action.INS_SPACE };
                }
            }

            return new[] { Action.INS_FOCUS };
        }

        private static string Value(string json, string key)
        {
            var match = Regex.Match(json, "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
            return match.Success ? Regex.Unescape(match.Groups[1].Value) : null;
        }

        private sealed class Rules
        {
            public string Id;
            public string Path;
            public string AttachLeft;
            public string SpaceBefore;
        }
    }
}
