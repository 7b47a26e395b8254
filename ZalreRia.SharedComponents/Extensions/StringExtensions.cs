using System.Globalization;

namespace ZalreRia.SharedComponents.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// string.Format with the invariant culture, for texts that are logged, not shown.
        /// </summary>
        public static string InjectCultureInvariant(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
