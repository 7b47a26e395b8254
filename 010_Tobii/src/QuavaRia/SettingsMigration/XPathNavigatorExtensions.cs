/*
 * Returns the string value of the first node the XPath expression selects relative to the
 * navigator, or null when nothing matches.
 */
using System.Xml.XPath;

namespace Tobii.QuavaRia.SettingsMigration
{
    internal static class XPathNavigatorExtensions
    {
        public static string GetFirstOrDefault(this XPathNavigator navigator, string xpath)
        {
            var valueIterator = navigator.Select(xpath);
            if (valueIterator.MoveNext())
            {
                return valueIterator.Current.Value;
            }
            return null;
        }
    }
}
