/*
 * Activation feedback provider that shows nothing: it has no current feedback, never reports
 * region feedback as shown, and only stores the taskbar focus flag.
 */
using System;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Feedback;

namespace Tobii.GazeSelection.Common.Feedback
{
	public class EmptyActivationFeedbackProvider : IActivationFeedbackProvider
	{
		#region properties

		public IFeedbackView CurrentFeedback
		{
			get { return null; }
		}

		public bool IsRegionInteractionFeedbackShown
		{
			get { return false; }
		}

		public bool IsTaskbarRestoreIconFocused { get; set; }

		#endregion

		public event EventHandler<EyeTracking.UserPresenceChangedEventArgs> UserPresenceChanged;
		/// <summary>
		/// Raises UserPresenceChanged reporting the user as absent, regardless of any tracker
		/// state.
		/// </summary>
		public void FakeEventRaise()
		{
			UserPresenceChanged.Raise(this, new EyeTracking.UserPresenceChangedEventArgs(false));
		}
	}
}
