// Stands in for TouchType.TextPrediction.CharacterWidth of the SwiftKey SDK.
using System.Text;

namespace TouchType.TextPrediction
{
    public static class CharacterWidth
    {
        /// <summary>
        /// Turns half-width ASCII letters, digits, marks and the space into their full-width forms.
        /// </summary>
        public static string HalfToFullWidth(string text)
        {
            if (text == null)
            {
                return null;
            }

            var result = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (c == ' ')
                {
                    result.Append('\u3000');
                }
                else if (c >= '!' && c <= '~')
                {
                    result.Append((char)(c + 0xFEE0));
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }
    }
}
