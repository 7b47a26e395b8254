/*
 * Maps a predefined shortcut to an icon for WPF binding. It builds a resource key from a fixed
 * prefix, the shortcut's action and an optional suffix passed as the converter parameter, then
 * looks that key up in the assigned ResourceDictionary. If there is no shortcut, no action or no
 * matching key, it returns a transparent brush instead.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ZalreRia.SharedComponents.Shortcuts.Predefined;

namespace Tobii.GazeSelection.Tasks.Shortcuts.View.Converters
{
    public class PredefinedActionToIconConverter : IValueConverter
    {
        private const string IconPrefix = "ShortcutIcon";

        public ResourceDictionary ResourceDictionary { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var predefinedShortcut = value as PredefinedShortcut;

            if (predefinedShortcut == null || predefinedShortcut.Action == null)
            {
                return new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }

            var suffix = parameter as string;
            // Example: an action whose string form is Copy, with parameter "Small", gives the key
            // ShortcutIconCopySmall. A null, empty or whitespace parameter adds nothing, giving
            // ShortcutIconCopy.
            var iconKey = IconPrefix + predefinedShortcut.Action + (!string.IsNullOrWhiteSpace(suffix) ? suffix : string.Empty);
            if (!ResourceDictionary.Contains(iconKey))
            {
                return new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            return ResourceDictionary[iconKey];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
