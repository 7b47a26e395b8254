using System;
using Tobii.GazeSelection.Common.EyeTracking;
using ZalreRia.EyeAssist.RegionInteraction.Views.Feedback;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Feedback;

namespace Tobii.GazeSelection.Common.Feedback
{
	/// <summary>
	/// Hands out the dwell feedback view and reports the user's presence from the eye-tracking
	/// client's gaze data: the user is present while at least one eye is found.
	/// </summary>
	public class ActivationFeedbackProvider : IActivationFeedbackProvider
	{
		private IFeedbackView _currentFeedback;
		private bool _isUserPresent = true;

		public ActivationFeedbackProvider(IGazeDataProvider gazeDataProvider)
		{
			gazeDataProvider.GazeDataChanged += GazeDataProviderOnGazeDataChanged;
		}

		public event EventHandler<UserPresenceChangedEventArgs> UserPresenceChanged;

		#region properties

		/// <summary>
		/// Made on first use, on the thread that reads it: the user interface thread the
		/// activation feedback triggers are built on.
		/// </summary>
		public IFeedbackView CurrentFeedback
		{
			get { return _currentFeedback ?? (_currentFeedback = new DwellFeedbackView()); }
		}

		/// <summary>
		/// GazeSelection registers no interaction regions of its own, and its eye-tracking client
		/// hosts no region interaction feedback, so none is ever shown.
		/// </summary>
		public bool IsRegionInteractionFeedbackShown
		{
			get { return false; }
		}

		public bool IsTaskbarRestoreIconFocused { get; set; }

		#endregion

		/// <summary>
		/// Raised only when the presence changes, not for every sample.
		/// </summary>
		private void GazeDataProviderOnGazeDataChanged(object sender, GazeDataChangedEventArgs e)
		{
			var isUserPresent = e.FoundLeftEye || e.FoundRightEye;
			if (isUserPresent != _isUserPresent)
			{
				_isUserPresent = isUserPresent;
				UserPresenceChanged.Raise(this, new UserPresenceChangedEventArgs(isUserPresent));
			}
		}
	}
}
