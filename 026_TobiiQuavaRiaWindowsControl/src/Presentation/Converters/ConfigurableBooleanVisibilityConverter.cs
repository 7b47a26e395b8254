using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Tobii.QuavaRia.WindowsControl.Presentation.Converters
{
	/// <summary>
	/// Converts a boolean value to a Visibility value. You can configure which visibilities gets 
	/// returned for true or false.
	/// </summary>
	[ValueConversion(typeof(bool), typeof(Visibility))]
	public sealed class ConfigurableBooleanVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Gets or sets the value that will be returned if the converter gets true as parameter.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:AvoidTypeNamesInParameters", MessageId = "bool", Justification = "This naming is borrowed from System.Windows.VisibilityConverter")]
		public Visibility TrueVisibility { get; set; }

		/// <summary>
		/// Gets or sets the value that will be returned if the converter gets false as parameter.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720:AvoidTypeNamesInParameters", MessageId = "bool", Justification = "This naming is borrowed from System.Windows.VisibilityConverter")]
		public Visibility FalseVisibility { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurableBooleanVisibilityConverter"/> class with default visibility behavior.
		/// True = Visible
		/// False = Collapsed.
		/// </summary>
		public ConfigurableBooleanVisibilityConverter()
		{
			// These defaults match the built-in boolean to visibility converter; either value can
			// be overridden in XAML.
			TrueVisibility = Visibility.Visible;
			FalseVisibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The unboxing cast throws for null or a non-bool value, so a nullable source that
			// holds null cannot be bound through this converter.
			return (bool)value ? TrueVisibility : FalseVisibility;
		}

		/// <summary>
		/// Converts a visibility back to true if it equals the configured true visibility, otherwise false.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only the configured true visibility gives true; when TrueVisibility and
			// FalseVisibility are equal, every conversion back gives true.
			return (Visibility)value == TrueVisibility;
		}
	}
}
