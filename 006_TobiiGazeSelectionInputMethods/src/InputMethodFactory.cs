/*
 * Chooses the coordinate source that gaze selection runs on. When the mouse-tracking setting is
 * on, it returns a mouse-driven provider at a fixed rate. Otherwise it returns eye-tracker gaze
 * coordinates wrapped in a self-adjusting exponential smoothing filter. The setting is read on
 * each call, so a change only affects providers created afterwards.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.InputMethods.EyeTracking;
using Tobii.GazeSelection.InputMethods.MouseTracking;

namespace Tobii.GazeSelection.InputMethods
{
    public class InputMethodFactory : ICoordinateProviderFactory
    {
        private const int SimulatedTrackingFrequency = 30;
        private readonly ISettingsStore _settingsStore;

        public InputMethodFactory(ISettingsStore settingsStore)
        {
            _settingsStore = settingsStore;
        }

        public ICoordinateProvider CreateCoordinateProvider(IGazeDataProvider gazeDataProvider, IDisplayPlaneProvider planeProvider, IDisplayAreaProvider areaProvider)
        {
            // The mouse path uses none of the three provider arguments; the plane provider is used
            // only by the smoothing filter.
            if (_settingsStore.GetValueOrDefault(GazeSelectionSettings.UseMouseTracking))
            {
                return new MouseCoordinateProvider(SimulatedTrackingFrequency);
            }

            return new SelfAdjustingExponentialSmoothingFilterDecorator(new GazeCoordinateProvider(gazeDataProvider, areaProvider), _settingsStore, planeProvider, areaProvider);
        }
    }
}
