namespace ZalreRia.SharedComponents.WordPrediction.Utilities
{
    public static class Utilities
    {
        /// <summary>
        /// Line breaks, tabs and non-breaking spaces become plain spaces, so that words are split at
        /// spaces only; null becomes empty.
        /// </summary>
        public static string NormalizeInput(string input)
        {
            if (input == null)
            {
                return string.Empty;
            }

            return input.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ').Replace('\u00A0', ' ');
        }

        /// <summary>
        /// Language pack folders are named with an underscore, e.g. "zh-CN" is in "zh_CN".
        /// </summary>
        public static string GetLanguagePackFromLanguage(string language)
        {
            return language == null ? null : language.Replace('-', '_');
        }
    }
}
