/*
 * Resolves a string id to an entry of the assigned ResourceDictionary and returns null when the id
 * is empty, is not a string, or has no matching key.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Tobii.GazeSelection.Common.Views
{
    public class IdToResourceConverter : IValueConverter
    {
        public ResourceDictionary ResourceDictionary { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var id = value as string;
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            var suffix = parameter as string;
            if (!string.IsNullOrEmpty(suffix))
            {
                // For example, id "Save" with parameter "Icon" looks up the key "SaveIcon"; a null
                // or empty parameter leaves the id unchanged.
                id += suffix;
            }

            if (!ResourceDictionary.Contains(id))
            {
                return null;
            }

            var resource = ResourceDictionary[id];
            return resource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
