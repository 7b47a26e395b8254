/*
 * Holds the private half of the entry point class. It subscribes to client events and turns them
 * into Message values for the host callback, and it provides the marshalling, conversion and
 * logging helpers that the public methods share. Events travel from a handler through
 * InvokeMessageCallbackFunction, or through RefreshSetting, to the host. Any string or structure
 * travels as a pointer in param1 to unmanaged memory that is freed as soon as the callback
 * returns. Interaction regions stay alive between SetControls calls in the static _regionList.
 */
using System.Linq;

using System.Collections.Generic;
using Tobii.QuavaRia.Client;
using Interaction = Tobii.QuavaRia.Client.Interaction;

namespace Tobii.QuavaRia.DalvirenAdapter
{
    public static partial class EntryPoint
    {
        // Keep a static list of regions in order to keep interaction regions alive throughout
        // the session. The purpose of SetControls in DALVIREN is to set a list of child components of
        // the display area that the eye tracking service can interact with. Once we have set that list,
        // we wish to keep the regions in existence for as long as the service runs. Hence, we cannot allocate
        // the regions on the stack, as is normal when setting regions, because we would lose the registered instance
        // as scope exited.
        private static readonly List<Interaction.IInteractionRegion> _regionList = new List<Interaction.IInteractionRegion>();

        /// <summary>
        /// Drops the message when the client is not initialized or no callback is set. Otherwise it
        /// calls the host synchronously on the current thread, so a pointer in param1 only has to
        /// stay valid until this returns. It is also given to each control's CreateRegion as that
        /// region's callback.
        /// </summary>
        private static void InvokeMessageCallbackFunction(Message message, int param1, int param2)
        {
            if (!EnsureInitialized())
            {
                return;
            }

            if (_callbackFunc != null)
            {
                _callbackFunc(message, param1, param2);
            }
        }

        /// <summary>
        /// Always attaches ten handlers, plus the raw gaze handler when _rawDataAccess is true.
        /// Initialize calls this once per client start.
        /// </summary>
        private static void SubscribeToServerEvents()
        {
            Settings.CurrentUser.UserProfileSwitched += CurrentUser_UserProfileSwitched;
            Settings.CurrentUser.UserProfileChanged += CurrentUser_UserProfileChanged;
            Settings.AllUsers.ProfileAdded += AllUsers_UserProfileAdded;
            Settings.AllUsers.ProfileRemoved += AllUsers_UserProfileRemoved;
            Calibration.Finished += Calibration_Finished;
            TecClient.InteractionModeChanged += OnInteractionModeChanged;
            TrackStatus.VisibilityChanged += OnTrackStatusVisibilityChanged;
            EyeTracker.ConnectionStateChanged += OnConnectionStateChanged;
            TecClient.CurrentCultureChanged += OnCurrentCultureChanged;
            WindowsControl.IsEnabledChanged += OnWindowsControlIsEnabledChanged;
            if (_rawDataAccess)
            {
                Interaction.Gaze.RawGazeData += OnRawGazeData;
            }
        }

        /// <summary>
        /// Detaches the same handlers only while the server is running. The raw gaze handler is
        /// removed under the same _rawDataAccess condition that added it.
        /// </summary>
        private static void UnsubscribeFromServerEvents()
        {
            if (TecClient.IsServerRunning)
            {
                Settings.CurrentUser.UserProfileSwitched -= CurrentUser_UserProfileSwitched;
                Settings.CurrentUser.UserProfileChanged -= CurrentUser_UserProfileChanged;
                Settings.AllUsers.ProfileAdded -= AllUsers_UserProfileAdded;
                Settings.AllUsers.ProfileRemoved -= AllUsers_UserProfileRemoved;
                Calibration.Finished -= Calibration_Finished;
                TecClient.InteractionModeChanged -= OnInteractionModeChanged;
                TrackStatus.VisibilityChanged -= OnTrackStatusVisibilityChanged;
                EyeTracker.ConnectionStateChanged -= OnConnectionStateChanged;
                TecClient.CurrentCultureChanged -= OnCurrentCultureChanged;
                WindowsControl.IsEnabledChanged -= OnWindowsControlIsEnabledChanged;
                if (_rawDataAccess)
                {
                    Interaction.Gaze.RawGazeData -= OnRawGazeData;
                }
            }
        }

        /// <summary>
        /// Packs the eye distances, relative positions, validities and gaze positions into a
        /// DalvirenRawData in a temporary unmanaged block, and passes its address in param1. This
        /// calls _callbackFunc directly rather than through InvokeMessageCallbackFunction, so it
        /// checks only for a null callback. The block is freed as soon as the callback returns.
        /// </summary>
        private static void OnRawGazeData(object sender, Interaction.RawGazeDataEventArgs e)
        {
            if (_callbackFunc == null)
            {
                return;
            }

            var pPos = System.IntPtr.Zero;
            try
            {
                var pos = new DalvirenRawData();
                pos.DistanceMmLeftEye = (float)e.CameraLeftEye.Distance;
                pos.DistanceMmRightEye = (float)e.CameraRightEye.Distance;
                pos.RelativeLeftEyePos.X = (float)e.CameraLeftEye.X;
                pos.RelativeLeftEyePos.Y = (float)e.CameraLeftEye.Y;
                pos.RelativeRightEyePos.X = (float)e.CameraRightEye.X;
                pos.RelativeRightEyePos.Y = (float)e.CameraRightEye.Y;
                pos.ValidityLeftEye = (int)e.ValidityLeftEye;
                pos.ValidityRightEye = (int)e.ValidityRightEye;
                pos.RelativeLeftEyeGazePos.X = (float)e.LeftEyeGazePosition.X;
                pos.RelativeLeftEyeGazePos.Y = (float)e.LeftEyeGazePosition.Y;
                pos.RelativeRightEyeGazePos.X = (float)e.RightEyeGazePosition.X;
                pos.RelativeRightEyeGazePos.Y = (float)e.RightEyeGazePosition.Y;

                // Provide StructureToPtr with a marshalled copy of the structure data
                // by allocating an unmanaged block of memory.
                pPos = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(pos));
                System.Runtime.InteropServices.Marshal.StructureToPtr(pos, pPos, false);
                _callbackFunc(Message.RawDataReceived, pPos.ToInt32(), 0);
            }
            finally
            {
                // pPos stays zero if AllocHGlobal throws, so only a block that was actually
                // allocated is freed.
                if (pPos != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pPos);
                }
            }
        }

        /// <summary>
        /// Reports a profile switch by refreshing CurrentUserProfile in Service scope, which sends
        /// the new profile name as SettingChanged.
        /// </summary>
        private static void CurrentUser_UserProfileSwitched(object sender, Tobii.QuavaRia.Client.UserProfileSwitchedEventArgs e)
        {
            LogEvent(e);
            RefreshSetting((int)SettingId.CurrentUserProfile, (int)SettingScope.Service, System.IntPtr.Zero);
        }

        private static void CurrentUser_UserProfileChanged(object sender, Tobii.QuavaRia.Client.UserProfileChangedEventArgs e)
        {
            LogEvent(e);
            // A change to the current profile is reported the same way as a switch: only the
            // profile name is re-sent, not the changed values.
            RefreshSetting((int)SettingId.CurrentUserProfile, (int)SettingScope.Service, System.IntPtr.Zero);
        }

        private static void AllUsers_UserProfileAdded(object sender, Tobii.QuavaRia.Client.UserProfileChangedEventArgs e)
        {
            LogEvent(e);
            // A mismatched change type throws before anything is sent to the host.
            if (e.ChangeType != Tobii.QuavaRia.Client.UserProfileChangeType.Added)
            {
                throw new System.ArgumentException("Change type must be Added.");
            }
            // The name is copied into an HGlobal string that is freed right after the callback, so
            // the host must copy it during the call.
            var pName = System.Runtime.InteropServices.Marshal.StringToHGlobalAuto(e.UserProfileName);
            try
            {
                InvokeMessageCallbackFunction(Message.UserProfileAdded, pName.ToInt32(), 0);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pName);
            }
        }

        private static void AllUsers_UserProfileRemoved(object sender, Tobii.QuavaRia.Client.UserProfileChangedEventArgs e)
        {
            LogEvent(e);
            if (e.ChangeType != Tobii.QuavaRia.Client.UserProfileChangeType.Removed)
            {
                throw new System.ArgumentException("Change type must be Removed.");
            }
            var pName = System.Runtime.InteropServices.Marshal.StringToHGlobalAuto(e.UserProfileName);
            try
            {
                InvokeMessageCallbackFunction(Message.UserProfileRemoved, pName.ToInt32(), 0);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pName);
            }
        }

        private static void Calibration_Finished(object sender, Tobii.QuavaRia.Client.CalibrationFinishedEventArgs e)
        {
            LogEvent(e);
            // Ok sends (1, 0), Poor sends (1, 1), and every other outcome sends (0, 0) as param1
            // and param2.
            switch (e.Outcome)
            {
                case Tobii.QuavaRia.Client.CalibrationOperationOutcome.Ok:
                    InvokeMessageCallbackFunction(Message.CalibrationCompleted, 1, 0);
                    break;
                case Tobii.QuavaRia.Client.CalibrationOperationOutcome.Poor:
                    // Even if the calibration completed with a bad grade, DALVIREN expects it to be deemed as
                    // completed. The second argument is simply ignored by them, why we canot use it to
                    // determine whether the calibration was good or bad. Hence the value is passed as param 3
                    InvokeMessageCallbackFunction(Message.CalibrationCompleted, 1, 1);
                    break;
                default:
                    InvokeMessageCallbackFunction(Message.CalibrationCompleted, 0, 0);
                    break;
            }
        }

        private static void OnInteractionModeChanged(object sender, Tobii.QuavaRia.Client.InteractionModeChangedEventArgs e)
        {
            LogEvent(e);
            // Automatic sends 0 and any other mode sends 1, matching the pause value GetPaused
            // reports.
            InvokeMessageCallbackFunction(Message.PauseChanged, (e.InteractionMode == InteractionMode.Automatic ? 0 : 1), 0);
        }

        private static void OnTrackStatusVisibilityChanged(object sender, Tobii.QuavaRia.Client.VisibilityChangedEventArgs e)
        {
            LogEvent(e);
            InvokeMessageCallbackFunction(Message.TrackStatusVisibilityChanged, (e.IsVisible ? 1 : 0), 0);
        }

        private static void OnConnectionStateChanged(object sender, Tobii.QuavaRia.Client.ConnectionStateChangedEventArgs e)
        {
            LogEvent(e);
            InvokeMessageCallbackFunction(Message.ConnectionStateChanged, (e.IsConnectedToEyeTracker ? 1 : 0), 0);
        }

        private static void OnCurrentCultureChanged(object sender, Tobii.QuavaRia.Client.CurrentCultureChangedEventArgs e)
        {
            LogEvent(e);
            // Re-sends the culture name as a SettingChanged message in Service scope.
            RefreshSetting((int)SettingId.CurrentCulture, (int)SettingScope.Service, System.IntPtr.Zero);
        }

        private static void OnWindowsControlIsEnabledChanged(object sender, Tobii.QuavaRia.Client.IsEnabledChangedEventArgs e)
        {
            LogEvent(e);
            // Sends 1 for enabled and 0 for disabled, the same encoding GetWindowsControlEnabled
            // writes.
            InvokeMessageCallbackFunction(Message.WindowsControlEnabledChanged, e.IsEnabled ? 1 : 0, 0);
        }

        /// <summary>
        /// Converts an integer to an enum value.
        /// Throws an InvalidCastException in case the enum value is invalid.
        /// </summary>
        /// <typeparam name="T">Enum type</typeparam>
        /// <param name="intValue">Value to convert</param>
        /// <returns>Retrieved (valid) enum value</returns>
        private static T GetEnumValue<T>(int intValue)
        {
            var type = typeof(T);
            // Only exact defined members pass; for example, with members 0 to 3, the value 4
            // throws. A combination of flag values also fails unless it is itself a named member.
            if (!System.Enum.IsDefined(type, intValue))
            {
                var message = string.Format("{0} is not a valid value of {1}.", intValue, type.Name);
                throw new System.InvalidCastException(message);
            }
            return (T)System.Enum.ToObject(type, intValue);
        }

        /// <summary>
        /// Converts an unmanaged array into a c# list.
        /// </summary>
        /// <typeparam name="TStructType">
        /// Type from which we construct the returned list. Must inherit from <typeparamref name="TReturnType"/> as the list cannot contain any other elements.
        /// </typeparam>
        /// <typeparam name="TReturnType">Type of object contained in the returned list</typeparam>
        /// <param name="pArray">Handle to the native array</param>
        /// <param name="count">Number of elements in the native array
        /// </param>
        private static List<TReturnType> MarshalNativeArray<TStructType, TReturnType>(System.IntPtr pArray, int count)
            where TStructType : struct, TReturnType
        {
            // Element i is read at pArray plus i times the struct size; for example, with a
            // 16-byte struct, element 2 starts 32 bytes in. A count of zero or less returns an
            // empty list without touching the pointer.
            var controlDataItemSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(TStructType));
            List<TReturnType> managedArray = new List<TReturnType>();
            for (int i = 0; i < count; i++)
            {
                managedArray.Add((TReturnType)System.Runtime.InteropServices.Marshal.PtrToStructure(new System.IntPtr(pArray.ToInt32() + (controlDataItemSize * i)), typeof(TStructType)));
            }
            return managedArray;
        }

        #region Callable from .Net

        /// <summary>
        /// Logs only at Verbose level. It takes the caller's name from the stack frame above it and
        /// pairs args with the caller's parameters by position, so args must follow the caller's
        /// parameter order and must not outnumber them. For example, SetPaused(true) logs
        /// "SetPaused(paused = True) called on EntryPoint."
        /// </summary>
        private static void LogMethodEntry(params object[] args)
        {
            if (TecClient.DalvirenErrorReportingService == null || TecClient.DalvirenErrorReportingService.Level < Tobii.QuavaRia.Client.Loss.LogLevel.Verbose)
            {
                return;
            }

            var method = new System.Diagnostics.StackFrame(1).GetMethod();
            var buf = new System.Text.StringBuilder();
            buf.Append($"{method.Name}(");
            for (int i = 0; i < args.Length; i++)
            {
                buf.Append($"{(i > 0 ? ", " : "")}{method.GetParameters()[i].Name} = {args[i]}");
            }
            buf.Append(") called on EntryPoint.");
            TecClient.DalvirenErrorReportingService.LogDebug(buf.ToString());
        }

        /// <summary>
        /// Also Verbose only; the handler name comes from the calling frame, and the args are
        /// logged through their ToString.
        /// </summary>
        private static void LogEvent(System.EventArgs e)
        {
            if (TecClient.DalvirenErrorReportingService == null || TecClient.DalvirenErrorReportingService.Level < Tobii.QuavaRia.Client.Loss.LogLevel.Verbose)
            {
                return;
            }

            var method = new System.Diagnostics.StackFrame(1).GetMethod();
            var message = $"Event handler {method.Name} invoked with args {e} on EntryPoint.";
            TecClient.DalvirenErrorReportingService.LogDebug(message);
        }

        /// <summary>
        /// Logs at any level whenever the reporting service exists, naming the method that caught
        /// the exception.
        /// </summary>
        private static void LogMethodException(System.Exception ex)
        {
            if (TecClient.DalvirenErrorReportingService == null)
            {
                return;
            }

            var method = new System.Diagnostics.StackFrame(1).GetMethod();
            var message = $"{method.Name} in EntryPoint threw an exception.";
            TecClient.DalvirenErrorReportingService.LogError(message, ex);
        }

        /// <summary>
        /// Only reads the flag; it never starts the client.
        /// </summary>
        private static bool EnsureInitialized()
        {
            return TecClient.IsInitialized;
        }

        /// <summary>
        /// Removes every region registered by the previous call, by identifier, before adding the
        /// new ones. Each new region is created with its list index as its id and
        /// InvokeMessageCallbackFunction as its callback. It is also kept in _regionList so the
        /// next call can remove it.
        /// </summary>
        private static void InternalSetControls(IList<IControlData> controls)
        {
            // Removed any currently set controls
            foreach (var ctl in _regionList)
            {
                Interaction.Regions.Remove(ctl.RegionIdentifier);
            }
            _regionList.Clear();

            // Add new controls
            for (int i = 0; i < controls.Count; i++)
            {
                Interaction.IInteractionRegion region = controls[i].CreateRegion(i, InvokeMessageCallbackFunction);

                Interaction.Regions.Add(region);
                _regionList.Add(region);
            }
        }

        private static System.Windows.Rect RectFromString(string s)
        {
            // Requires exactly four comma-separated parts parsed in invariant culture; for
            // example, "10,20,300,200" gives Rect(10, 20, 300, 200). A wrong count throws
            // ArgumentException carrying the input, and a negative width or height throws from the
            // Rect constructor.
            var temp = s.Split(new char[] { ',' });
            if (temp.Length != 4)
            {
                throw new System.ArgumentException(s);
            }

            return new System.Windows.Rect(
                float.Parse(temp[0], System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(temp[1], System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(temp[2], System.Globalization.CultureInfo.InvariantCulture),
                float.Parse(temp[3], System.Globalization.CultureInfo.InvariantCulture));
        }

        private static string RectToString(System.Windows.Rect r)
        {
            // Produces the same comma format RectFromString reads, using invariant culture so
            // decimals use a point.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3}", r.X, r.Y, r.Width, r.Height);
        }

        private static System.Windows.Media.Color ColorFromArgb(int argb)
        {
            // The int is read as 0xAARRGGBB; for example, -16776961 (0xFF0000FF) gives A=255, R=0,
            // G=0, B=255.
            var color = System.Drawing.Color.FromArgb(argb);
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        private static int ColorToArgb(System.Windows.Media.Color color)
        {
            // Inverse of ColorFromArgb, so a color round-trips to the same int.
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B).ToArgb();
        }

        /// <summary>
        /// Creates the sub-object only when it is null, so existing feedback values are kept; the
        /// blink and switch helpers below follow the same rule.
        /// </summary>
        private static void EnsureFeedbackSettingsExist(Tobii.QuavaRia.Client.InteractionSettings interactionSettings)
        {
            if (interactionSettings.FeedbackSettings == null)
            {
                interactionSettings.FeedbackSettings = new Tobii.QuavaRia.Client.FeedbackSettings();
            }
        }

        private static void EnsureBlinkSettingsExist(Tobii.QuavaRia.Client.InteractionSettings interactionSettings)
        {
            if (interactionSettings.BlinkSettings == null)
            {
                interactionSettings.BlinkSettings = new Tobii.QuavaRia.Client.BlinkSettings();
            }
        }

        private static void EnsureSwitchSettingsExist(Tobii.QuavaRia.Client.InteractionSettings interactionSettings)
        {
            if (interactionSettings.SwitchSettings == null)
            {
                interactionSettings.SwitchSettings = new Tobii.QuavaRia.Client.SwitchSettings();
            }
        }

        #endregion Callable from .Net
    }//public static partial class EntryPoint
}
