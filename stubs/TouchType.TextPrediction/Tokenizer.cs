// Stands in for TouchType.TextPrediction.Tokenizer of the SwiftKey SDK.
using System.Collections.Generic;
using System.Linq;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// Splits text into terms: words (letters, digits and apostrophes) and single punctuation marks.
    /// </summary>
    public sealed class Tokenizer
    {
        internal Tokenizer()
        {
        }

        public Sequence Split(string text)
        {
            return new Sequence(Terms(text));
        }

        /// <summary>
        /// The current word is the run of word characters at the end of the text; the context is at
        /// most the last maxContextTerms terms before it.
        /// </summary>
        public ContextCurrentWord SplitContextCurrentWord(string text, int maxContextTerms)
        {
            text = text ?? string.Empty;
            var start = text.Length;
            while (start > 0 && IsWordCharacter(text[start - 1]))
            {
                start--;
            }

            var context = Terms(text.Substring(0, start));
            var skip = System.Math.Max(0, context.Count - maxContextTerms);
            return new ContextCurrentWord(new Sequence(context.Skip(skip).ToList()), text.Substring(start));
        }

        internal static bool IsWordCharacter(char c)
        {
            return char.IsLetterOrDigit(c) || c == '\'';
        }

        internal static List<string> Terms(string text)
        {
            var terms = new List<string>();
            var word = new System.Text.StringBuilder();
            foreach (var c in text ?? string.Empty)
            {
                if (IsWordCharacter(c))
                {
                    word.Append(c);
                    continue;
                }

                if (word.Length > 0)
                {
                    terms.Add(word.ToString());
                    word.Clear();
                }

                if (!char.IsWhiteSpace(c))
                {
                    terms.Add(c.ToString());
                }
            }

            if (word.Length > 0)
            {
                terms.Add(word.ToString());
            }

            return terms;
        }
    }
}
