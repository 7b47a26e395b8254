namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Converters
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    #endregion

    /// <summary>
    /// Converts .NET enum values to proper strings
    /// </summary>
    public class EnumMemberNameConverter : IValueConverter
    {
        #region

        /// <summary>
        /// Populated from XAML through the read-only Items property; the order of items decides
        /// which entry wins when two share a value or display name.
        /// </summary>
        private ObservableCollection<EnumConverterItem> _items = new ObservableCollection<EnumConverterItem>();

        #endregion

        #region

        /// <summary>
        /// Items of the ValueConverter
        /// </summary>
        public ObservableCollection<EnumConverterItem> Items
        {
            get
            {
                return _items;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Converts enum to it's proper name
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">conveter parameter</param>
        /// <param name="culture">culture in use</param>
        /// <returns>converted object</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Arrays are mapped element by element so a bound list of enum values shows as a list
            // of display names in the same order.
            if (value.GetType().IsArray)
            {
                var resultArray = new List<string>();
                foreach (var listItem in (Array)value)
                {
                    // An element with no matching item yields a null entry instead of being
                    // skipped, so the result keeps the input's length.
                    resultArray.Add(GetDisplayName(listItem));
                }

                return resultArray;
            }

            return GetDisplayName(value);
        }

        /// <summary>
        /// Converts a display name back to its enum value
        /// </summary>
        /// <param name="value">display name to convert</param>
        /// <param name="targetType">ignored</param>
        /// <param name="parameter">ignored</param>
        /// <param name="culture">ignored</param>
        /// <returns>The value matching the display name, or null if none matches</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Compares against the current DisplayName, which is looked up in resources on each
            // read, so a culture switch changes which text maps back.
            return Items.Where(x => value.Equals(x.DisplayName)).Select(x => x.Value).FirstOrDefault();
        }

        #endregion

        #region

        /// <summary>
        /// Converts the value of an Enum value to a display name
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <returns>The display name for the enum value</returns>
        private string GetDisplayName(object value)
        {
            // Uses Equals on the boxed value, so an item's Value must be the same enum type as the
            // bound value; a string or int with the same text or number never matches. Returns
            // null when nothing matches.
            return Items.Where(x => value.Equals(x.Value)).Select(x => x.DisplayName).FirstOrDefault();
        }

        #endregion
    }
}
