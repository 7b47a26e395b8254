namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Converters
{
    #region

    using System.Windows;

    #endregion

    /// <summary>
    /// Class containing two items, the backend value, like Normal and the 
    /// display name, like Resource.LowerLeft
    /// </summary>
    public class EnumConverterItem
    {
        #region

        /// <summary>
        /// Gets the Display name
        /// Note: Using a self-implemented XAML markupextension seems harder
        /// than this by far.
        /// </summary>
        public string DisplayName
        {
            // Resolved on every read instead of cached, so the text follows resource dictionary
            // changes such as a language switch.
            get
            {
                try
                {
                    // The cast throws if the resource exists but is not a string; only a missing
                    // key is caught.
                    return (string)Application.Current.FindResource(ResourceKey);
                }
                catch (ResourceReferenceKeyNotFoundException)
                {
                    // A missing resource falls back to the raw key, so the screen shows the key
                    // text instead of failing.
                    return ResourceKey;
                }
            }
        }

        #endregion

        #region

        /// <summary>
        /// Gets or sets the Value to convert
        /// </summary>
        public object Value { get; set; }

        #endregion

        #region

        /// <summary>
        /// Gets or sets the resource key
        /// </summary>
        public string ResourceKey { get; set; }

        #endregion
    }
}
