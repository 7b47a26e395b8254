/*
 * Adapts the exponential smoothing filter to the current noise. For every sample, NoiseMeter
 * estimates noise from the sample-to-sample distance, the two adjusters turn it into a median
 * window length and an alpha, and the base filter then smooths with them. Quieter input gets a
 * short window and a higher alpha, so the output follows the gaze closely; noisier input gets a
 * longer window and a lower alpha. The noise thresholds come from millimeter settings and are
 * recomputed whenever the display area or display plane size changes.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Common.EyeTracking
{
	public class SelfAdjustingExponentialSmoothingFilterDecorator : ExponentialSmoothingFilterDecorator
	{
		public SelfAdjustingExponentialSmoothingFilterDecorator(ICoordinateProvider decoratedProvider, ISettingsStore settingsStore, IDisplayPlaneProvider displayPlaneProvider, IDisplayAreaProvider displayAreaProvider)
			: base(decoratedProvider)
		{
			_settingsStore = settingsStore;
			_displayPlaneProvider = displayPlaneProvider;
			_displayAreaProvider = displayAreaProvider;

			_noiseMeter = new NoiseMeter
						  {
							  TimeWindowInMilliseconds =
								  _settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.SelfAdjustingFilterNoiseMeteringTimeWindow)
						  };
			_windowAdjuster = new ExponentialSmoothingTimeWindowAdjuster
							  {
								  HighNoiseMedianWindowLength =
									  _settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.StandardFilterHighNoiseMedianTimeWindowInMilliseconds),
								  LowNoiseMedianWindowLength =
									  _settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.StandardFilterLowNoiseMedianTimeWindowInMilliseconds)
							  };
			_alphaAdjuster = new ExponentialSmoothingAlphaAdjuster
							 {
								 HighNoiseAlpha = _settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.StandardFilterHighNoiseAlpha),
								 LowNoiseAlpha = _settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.StandardFilterLowNoiseAlpha)
							 };

			_displayAreaProvider.DisplayAreaChanged += DisplayAreaProviderOnDisplayAreaChanged;
			_displayPlaneProvider.SizeUpdated += SizeUpdatedHandler;

			// Thresholds must be set before the first sample, or the adjusters would use their
			// built-in 65 and 130 defaults.
			UpdateNoiseThresholds();

		}

		protected override void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
		{
			var coordinate = new TimestampedCoordinate(e.Coordinate, e.Timestamp);
			// Noise is measured on the raw input, before any median filtering or smoothing.
			double noise = _noiseMeter.MeasureTripleStandardDeviationOfDistance(coordinate);

			// Set the settings object values to temporary values
			MedianWindowLength = _windowAdjuster.MedianWindowLengthFromNoise(noise);
			// Both values must change before the base call below, so this same sample is filtered
			// with them.
			Alpha = _alphaAdjuster.AlphaFromNoise(noise);

			// Invoke filtering algorithm with new settings
			base.CoordinateChangedHandler(sender, e);
		}

		private void UpdateNoiseThresholds()
		{
			var lowDistanceNoiseThresholdInMillimeters = _settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.StandardFilterLowNoiseThresholdInMillimeters);
			var highDistanceNoiseThresholdInMillimeters = _settingsStore.GetValueOrDefault<double>(GazeSelectionSettings.StandardFilterHighNoiseThresholdInMillimeters);

			// Converts millimeters using the display area width over the physical plane width;
			// 1920 units over 480 mm gives 4 per millimeter, so a 5 mm threshold becomes 20.
			var scalingDiuPerMillimeter = _displayAreaProvider.DiuWidth / _displayPlaneProvider.MillimeterWidth;
			var lowNoiseThreshold = lowDistanceNoiseThresholdInMillimeters * scalingDiuPerMillimeter;
			var highNoiseThreshold = highDistanceNoiseThresholdInMillimeters * scalingDiuPerMillimeter;

			// Both adjusters get the same thresholds, so window and alpha move together over one
			// noise range.
			_alphaAdjuster.LowNoiseThreshold = lowNoiseThreshold;
			_alphaAdjuster.HighNoiseThreshold = highNoiseThreshold;
			_windowAdjuster.LowNoiseThreshold = lowNoiseThreshold;
			_windowAdjuster.HighNoiseThreshold = highNoiseThreshold;
		}

		private readonly ISettingsStore _settingsStore;
		private readonly IDisplayPlaneProvider _displayPlaneProvider;
		private readonly IDisplayAreaProvider _displayAreaProvider;
		private readonly NoiseMeter _noiseMeter;
		private readonly ExponentialSmoothingAlphaAdjuster _alphaAdjuster;
		private readonly ExponentialSmoothingTimeWindowAdjuster _windowAdjuster;

		#region event handlers

		private void SizeUpdatedHandler(object sender, SizeUpdatedEventArgs e)
		{
			UpdateNoiseThresholds();
		}

		private void DisplayAreaProviderOnDisplayAreaChanged(object sender, DisplayAreaChangedEventArgs e)
		{
			UpdateNoiseThresholds();
		}

		#endregion

	}
}
