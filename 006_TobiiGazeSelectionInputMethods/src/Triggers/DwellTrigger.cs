using System;
using System.ComponentModel.Composition;
using ZalreRia.SharedComponents.IO.EyeTracking.Filter;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
	/// <summary>
	/// A trigger that will signal when user's gaze fixates on the same point for a certain amount of time.
	/// </summary>
	[Export(typeof(ITrigger))]
	[ExportMetadata("Id", "DwellTrigger")]
	public class DwellTrigger : FixationTriggerBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DwellTrigger"/> class.
		/// </summary>
		/// <param name="gazeDataProvider">gaze data provider</param>
		/// <param name="displayPlaneProvider">display plane provider</param>
		/// <param name="settingsStore">settings store</param>
		[ImportingConstructor]
		public DwellTrigger(ISettingsStore settingsStore, IGazeDataProvider gazeDataProvider, IDisplayPlaneProvider displayPlaneProvider, IDisplayAreaProvider areaProvider)
			:base(gazeDataProvider, displayPlaneProvider, areaProvider)
		{
			// Both dwell time and fixation radius are read once here; changing the settings later
			// does not affect an existing instance.
			MinimumTimeSpanForFixation = TimeSpan.FromMilliseconds((int)settingsStore.GetValueOrDefault(GazeSelectionSettings.MinimumMillisecondsForDwell));
			FixationDegreeTolerance = settingsStore.GetValueOrDefault(GazeSelectionSettings.FixationRadiusInDegrees);
		}
	}
}
