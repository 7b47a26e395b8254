/*
 * Decides whether a connected eye tracker, identified by its serial number, is on a fixed list of
 * accepted platforms and models, and shows a warning when one is rejected. Validate runs the check
 * under a per-instance lock and passes both lists to EyeTrackerDeviceHelper, which makes the
 * decision.
 */
using System;
using System.Collections.Generic;
using Tobii.QuavaRia.Common;
using ZalreRia.SharedComponents.EyeTrackerDevices;
using System.Windows;

namespace Tobii.QuavaRia.Server.EyeTracking
{
	public class EyeTrackerValidation
	{
		public static void ShowValidationErrorMessage()
		{
			// Without a running WPF application there is nothing to look resources up in and no
			// window to show, so the warning goes to the console instead.
			if (System.Windows.Application.Current != null)
			{
				var messageText = (string)System.Windows.Application.Current.FindResource("Notification_UnsupportedEyeTrackerError");
				var title = (string)System.Windows.Application.Current.FindResource("Common_EyeControl");
				System.Windows.MessageBox.Show(messageText, title, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			else
			{
				Console.WriteLine("Unsupported eye tracker was connected");
			}
		}

		public bool Validate(string serialNumber)
		{
			// The lock is held per instance, so checks on separate EyeTrackerValidation objects do
			// not wait for each other.
			lock (_lock)
			{
				return GetIsValidEyeTracker(serialNumber);
			}
		}

		private static bool GetIsValidEyeTracker(string serialNumber)
		{
			// Both lists are rebuilt on every call.
			List<PlatformType> okPlatforms = new List<PlatformType> { PlatformType.Gaze, PlatformType.Spectrum };
			List<string> okModels = new List<string>
										{
											"Tobii PCEye",
											"Tobii PCEye IS-PC",
											"Tobii PCEye Go",
											"Tobii PCEye Explore",
											"Tobii X2-30 Compact",
											"Tobii X2-60 Compact",
											"Tobii REX for Developers",
											"IS4 Beta",
											"IS4 Evaluation",
											"IS4 I-Series",
											"IS20 I-Series",
											"PCEye Mini"
										};
			return EyeTrackerDeviceHelper.CanAppRunOnEyeTrackerDevice(serialNumber, okPlatforms, okModels);

		}

	    /// <summary>
	    /// Only Validate takes this lock; the static methods do not use it.
	    /// </summary>
	    private readonly object _lock = new object();
	}
}
