using System;
using System.Globalization;
using System.Windows.Data;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.WindowsControl.Presentation.Converters
{
	/// <summary>
	/// Converter that converts the IsInteractionPaused property on ViewModel (wpf) to two-way radiobutton
	/// binding that set radio button checked state depending on interaction state.
	/// On the contrary different radiobutton intention converts to property IsInteractionPaused
	/// </summary>
	public class IsInteractionPausedValueConverter : IValueConverter
	{
		/// <summary>
		/// The conversion is from IsInteractionPaused to radiobutton checked (bool -> bool).
		/// A converter parameter of "true" inverts the result.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">Unsupported interaction mode.</exception>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxing throws when the value is null or not an InteractionMode, so the binding
			// source must always supply a mode.
			var mode = (InteractionMode)value;
			bool boolValue;

			switch(mode)
			{
				case InteractionMode.GazeInteraction:
					boolValue = false;
					break;
				// Both the paused and the normal mouse modes count as paused; only gaze
				// interaction gives false.
				case InteractionMode.GazeInteractionPaused:
					boolValue = true;
					break;
				case InteractionMode.NormalMouse:
					boolValue = true;
					break;
				default:
					throw new ArgumentException("Unsupported interaction mode.", "value");
			}

			// The parameter must be the string "true" or "false"; any other text makes bool.Parse
			// throw, and a non-string parameter fails the cast.
			if(parameter != null && bool.Parse((string)parameter))
				return !boolValue;

			return boolValue; 
		}

		/// <summary>
		/// Converts the radio button checked to IsInteractionPaused state
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Going back, a checked value always becomes NormalMouse, never GazeInteractionPaused,
			// and a converter parameter of "true" inverts the value first, as in Convert.
			var isChecked = (bool)value;
			if(parameter != null && bool.Parse((string)parameter))
				isChecked = !isChecked;
			return isChecked ? InteractionMode.NormalMouse : InteractionMode.GazeInteraction;
		}
	}
}
