/*
 * Exposes a flat set of static entry points that a native host calls with plain integers and
 * pointers, and turns each call into work on the TecClient, Settings, Calibration, TrackStatus,
 * WindowsControl and EyeTracker APIs. Initialize or InitializeEx must run first: it starts
 * TecClient and subscribes the handlers that turn server events into messages for the callback
 * stored by SetMessageCallback. Each method after the Initialize overloads first checks that the
 * client is initialized and that the call is on the client's main thread. It then does its work
 * inside a try/catch that logs any exception and maps it to ReturnCode.Fail. Results go back by
 * writing bytes, ints or structures into memory the caller supplies, and strings are read from the
 * caller with PtrToStringAuto. Terminate detaches the handlers and then closes the client.
 */
using System.Linq;
using Tobii.QuavaRia.Client;

namespace Tobii.QuavaRia.DalvirenAdapter
{
    public static partial class EntryPoint
    {
        /// <summary>
        /// Host callback used for every outgoing Message, set by SetMessageCallback. While it is
        /// null, InvokeMessageCallbackFunction and OnRawGazeData drop their messages. It is static,
        /// so the process holds one callback at a time, and each SetMessageCallback call replaces
        /// the previous one.
        /// </summary>
        private static MessageCallbackDelegate _callbackFunc;
        /// <summary>
        /// True only when the client was started with a non-empty key. SubscribeToServerEvents and
        /// UnsubscribeFromServerEvents read it to decide whether to attach and detach the raw gaze
        /// handler. It is written only on the first successful initialization.
        /// </summary>
        private static bool _rawDataAccess;

        /// <summary>
        /// Keyless export: passes an empty key, so the client starts without one and raw gaze data
        /// is not forwarded.
        /// </summary>
        public static ReturnCode Initialize()
        {
            return Initialize(true, string.Empty);
        }

        /// <summary>
        /// Keyed export. A null pointer returns Fail at once. Otherwise the key is read as a
        /// null-terminated string, and a key that reads as empty takes the keyless path in the
        /// shared Initialize.
        /// </summary>
        public static ReturnCode InitializeEx(System.IntPtr key)
        {
            if (key == System.IntPtr.Zero)
            {
                return ReturnCode.Fail;
            }
            var key_str = System.Runtime.InteropServices.Marshal.PtrToStringAuto(key);
            return Initialize(true, key_str);
        }

        /// <summary>
        /// Shared initializer for both exports. With initializeTecClient false it skips client
        /// setup and only subscribes to events, so TecClient must already be running. Any exception
        /// from Init or from subscribing is logged and returned as Fail.
        /// </summary>
        internal static ReturnCode Initialize(bool initializeTecClient, string key)
        {
            try
            {
                LogMethodEntry();

                // A null or empty key means the client starts without a key, and _rawDataAccess is
                // then set to false.
                bool keyOk = !string.IsNullOrEmpty(key);

                if (initializeTecClient)
                {
                    if (!TecClient.IsInitialized)
                    {
                        // The client name is the host executable's file name plus a fixed suffix,
                        // for example "host.exe (DALVIREN)". ChangeSetting and RefreshSetting later
                        // look up client-scoped settings under TecClient.ClientName.
                        var clientName = string.Format("{0} (DALVIREN)", System.IO.Path.GetFileName(System.Environment.GetCommandLineArgs()[0]));
                        if (keyOk)
                        {
                            TecClient.Init(clientName, key);
                        }
                        else
                        {
                            TecClient.Init(clientName);
                        }

                        // Must be set before SubscribeToServerEvents below, which reads it to
                        // decide on the raw gaze subscription.
                        _rawDataAccess = keyOk;
                    }
                    else
                    {
                        // Returning here skips SubscribeToServerEvents, so a repeated Initialize
                        // does not attach every handler a second time.
                        return ReturnCode.Initialized;
                    }
                }

                // Also runs on the path where initializeTecClient is false, which only subscribes.
                SubscribeToServerEvents();
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Detaches the event handlers first and then closes the client, so the handlers are
        /// removed while the client is still open. _callbackFunc and _regionList keep their values
        /// after this call.
        /// </summary>
        public static ReturnCode Terminate()
        {
            try
            {
                LogMethodEntry();

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                UnsubscribeFromServerEvents();

                TecClient.Close();
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Reads controlCount ControlData structs from pControlData and replaces the whole set of
        /// registered interaction regions with them. The type argument is only logged; the element
        /// layout is fixed by which export is called. A count of zero or less gives an empty list,
        /// which removes every current region.
        /// </summary>
        public static ReturnCode SetControls(ControlDataType type, System.IntPtr pControlData, int controlCount)
        {
            try
            {
                LogMethodEntry(type, pControlData, controlCount);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                // MarshalNativeArray steps through memory by Marshal.SizeOf(ControlData), so the
                // native array must use exactly that layout. Each element becomes an IControlData,
                // and its CreateRegion builds the region.
                InternalSetControls(MarshalNativeArray<ControlData, IControlData>(pControlData, controlCount));
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Same as SetControls except that each element is read as a ControlDataEx. Only the struct
        /// size and layout used to step through the native array differ.
        /// </summary>
        public static ReturnCode SetControlsEx(ControlDataType type, System.IntPtr pControlData, int controlCount)
        {
            try
            {
                LogMethodEntry(type, pControlData, controlCount);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                InternalSetControls(MarshalNativeArray<ControlDataEx, IControlData>(pControlData, controlCount));
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <remarks>
        /// Exceptions thrown by the callback function are not propagated
        /// and are not expected to be handled.
        /// </remarks>
        public static ReturnCode SetMessageCallback(System.IntPtr callbackFunc)
        {
            try
            {
                LogMethodEntry(callbackFunc);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                // The native function pointer is wrapped as a managed delegate and kept in the
                // static _callbackFunc, which also keeps the delegate reachable between calls. A
                // zero pointer makes GetDelegateForFunctionPointer throw, which ends in Fail.
                try
                {
                    // Try to Marshal this as a MessageCallbackDelegate.
                    _callbackFunc = (MessageCallbackDelegate)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(callbackFunc, typeof(MessageCallbackDelegate));
                }
                catch (System.InvalidCastException)
                {
                    // This may happen if the caller is IronPython, in which case we must use MulticastDelegate instead.
                    var multiCastDelegate = System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(callbackFunc, typeof(System.MulticastDelegate));
                    // Delegate.CreateDelegate given only a MethodInfo binds a static method. Any
                    // exception here reaches the outer catch, and the callback then stays as it
                    // was.
                    _callbackFunc = (MessageCallbackDelegate)System.Delegate.CreateDelegate(typeof(MessageCallbackDelegate), multiCastDelegate.Method);
                }
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Handles only TrackStatusWindow and CalibrationWindow; any other value returns Fail. For
        /// the calibration window, visible=true starts a calibration, while visible=false does
        /// nothing and still returns Success.
        /// </summary>
        public static ReturnCode SetComponentVisible(Component target, bool visible)
        {
            try
            {
                LogMethodEntry(target, visible);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                switch (target)
                {
                    case Component.TrackStatusWindow:
                        {
                            if (visible)
                                TrackStatus.Show();
                            else
                                TrackStatus.Hide();
                            break;
                        }
                    case Component.CalibrationWindow:
                        {
                            if (visible)
                            {
                                // ShowResultDialog is forced on only in the settings handed to
                                // this Calibrate call. This method does not call UpdateProfile, so
                                // nothing is saved here.
                                var settings = Settings.CurrentUser.GetProfile().CalibrationSettings;
                                settings.ShowResultDialog = true;
                                Calibration.Calibrate(settings);
                            }
                            break;
                        }
                    default:
                        return ReturnCode.Fail;
                }//switch (target)
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Starts calibration with the profile's calibration settings as they are, so the result
        /// dialog follows the ShowCalibrationResultDialog setting. Completion is reported later by
        /// Calibration_Finished as a CalibrationCompleted message.
        /// </summary>
        public static ReturnCode Calibrate()
        {
            try
            {
                LogMethodEntry();

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                Calibration.Calibrate(Settings.CurrentUser.GetProfile().CalibrationSettings);
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Recalibrates from host-supplied target points after the usual initialization and thread
        /// checks.
        /// </summary>
        public static ReturnCode Recalibrate(System.IntPtr pRecalibPoints, int pointCount)
        {
            try
            {
                LogMethodEntry(pRecalibPoints, pointCount);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                // Each native element is a DalvirenPoint struct laid out contiguously; pointCount
                // must match the number of elements at the pointer.
                var recalibPoints = MarshalNativeArray<DalvirenPoint, DalvirenPoint>(pRecalibPoints, pointCount);

                // A zero or negative pointCount gives an empty list, because the marshalling loop
                // never runs. That case returns Fail before Calibration.Recalibrate is called.
                if (recalibPoints.Count == 0)
                {
                    return ReturnCode.Fail;
                }

                // Each point keeps its order and is copied component by component; for example,
                // DalvirenPoint (0.25, 0.5) becomes System.Windows.Point (0.25, 0.5).
                Calibration.Recalibrate(recalibPoints.Select(p => new System.Windows.Point(p.X, p.Y)).ToList());
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Writes one byte, 1 or 0, to the caller's pointer, which must point to at least one
        /// writable byte. For CalibrationWindow the byte reports whether a calibration is running,
        /// not whether a window is shown. Unknown targets return Fail without writing.
        /// </summary>
        public static ReturnCode GetComponentVisible(Component target, System.IntPtr visible)
        {
            try
            {
                LogMethodEntry(target, visible);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                switch (target)
                {
                    case Component.TrackStatusWindow:
                        {
                            System.Runtime.InteropServices.Marshal.WriteByte(visible, (byte)(TrackStatus.IsVisible ? 1 : 0));
                            break;
                        }
                    case Component.CalibrationWindow:
                        {
                            System.Runtime.InteropServices.Marshal.WriteByte(visible, (byte)(Calibration.IsCalibrating ? 1 : 0));
                            break;
                        }
                    default:
                        return ReturnCode.Fail;
                }//switch (target)
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Paused maps to Manual interaction mode and unpaused to Automatic.
        /// OnInteractionModeChanged later echoes the change to the host as PauseChanged.
        /// </summary>
        public static ReturnCode SetPaused(bool paused)
        {
            try
            {
                LogMethodEntry(paused);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                TecClient.InteractionMode = paused ? InteractionMode.Manual : InteractionMode.Automatic;
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        public static ReturnCode GetPaused(System.IntPtr paused)
        {
            try
            {
                LogMethodEntry(paused);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                // Only Manual reads as paused (1); every other interaction mode writes 0.
                System.Runtime.InteropServices.Marshal.WriteByte(paused, (byte)(TecClient.InteractionMode == InteractionMode.Manual ? 1 : 0));
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }
        
        /// <summary>
        /// Reads one SettingValue from native memory, checks that its id is allowed in its scope,
        /// applies the new value to the matching field, then saves. Client-scope changes are saved
        /// as the client's interaction settings under TecClient.ClientName. All other scopes save
        /// the whole user profile. Unsupported ids, undefined enum values and bad strings throw and
        /// return Fail.
        /// </summary>
        public static ReturnCode ChangeSetting(System.IntPtr settingPtr)
        {
            try
            {
                LogMethodEntry(settingPtr);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                var setting = SettingValue.FromIntPtr(settingPtr);
                SettingScopeAttribute.ValidateScope(setting.Id, setting.Scope);

                var userProfile = Settings.CurrentUser.GetProfile();
                var interactionSettings = userProfile.InteractionSettings;
                // For client scope, editing starts from the profile's interaction settings
                // overridden by the settings stored for this client. This is the same object that
                // is saved back under the client name at the end.
                if (setting.Scope == SettingScope.Client)
                {
                    interactionSettings.OverrideBy(Settings.CurrentUser.GetClientInteractionSettings(TecClient.ClientName));
                }

                switch (setting.Id)
                {
                    case SettingId.DwellFeedbackType:
                        // Creates the feedback sub-object when it is null so the assignment below
                        // has a target. The blink and switch cases use the matching helpers the
                        // same way.
                        EnsureFeedbackSettingsExist(interactionSettings);
                        interactionSettings.FeedbackSettings.DwellFeedbackType = GetEnumValue<DwellFeedbackType>(setting.GetValue<int>());
                        break;
                    case SettingId.StaticFeedbackType:
                        EnsureFeedbackSettingsExist(interactionSettings);
                        interactionSettings.FeedbackSettings.StaticFeedbackType = GetEnumValue<StaticFeedbackType>(setting.GetValue<int>());
                        break;
                    case SettingId.FeedbackIdleColor:
                        EnsureFeedbackSettingsExist(interactionSettings);
                        var color = ColorFromArgb(setting.GetValue<int>());
                        interactionSettings.FeedbackSettings.FeedbackColor = color;
                        break;
                    // Accepted without changing anything. The settings are still saved below and
                    // Success is returned. RefreshSetting has no case for this id and returns Fail
                    // for it.
                    case SettingId.FeedbackClickColor:
                        break;
                    case SettingId.FeedbackRadius:
                        EnsureFeedbackSettingsExist(interactionSettings);
                        var radius = setting.GetValue<int>();
                        // The host sends a radius and the stored value is a diameter; for example,
                        // radius 20 becomes FeedbackSize 40. RefreshSetting halves it back.
                        interactionSettings.FeedbackSettings.FeedbackSize = 2 * radius;
                        break;
                    case SettingId.ActivationType:
                        interactionSettings.ActivationMethod = GetEnumValue<ActivationMethod>(setting.GetValue<int>());
                        break;
                    case SettingId.DwellTimeMs:
                        // The int is taken as milliseconds; for example, 800 becomes a DwellTime
                        // of 0.8 seconds.
                        interactionSettings.DwellTime = System.TimeSpan.FromMilliseconds(setting.GetValue<int>());
                        break;
                    case SettingId.MinBlinkDurationMs:
                        EnsureBlinkSettingsExist(interactionSettings);
                        interactionSettings.BlinkSettings.MinBlinkDurationMs = setting.GetValue<int>();
                        break;
                    case SettingId.MaxBlinkDurationMs:
                        EnsureBlinkSettingsExist(interactionSettings);
                        interactionSettings.BlinkSettings.MaxBlinkDurationMs = setting.GetValue<int>();
                        break;
                    case SettingId.SwitchPressDurationMs:
                        EnsureSwitchSettingsExist(interactionSettings);
                        interactionSettings.SwitchSettings.ClickPressDurationMs = setting.GetValue<int>();
                        break;
                    case SettingId.SwitchRepeatDurationMs:
                        EnsureSwitchSettingsExist(interactionSettings);
                        interactionSettings.SwitchSettings.ClickRepeatDurationMs = setting.GetValue<int>();
                        break;
                    case SettingId.CalibrationStimulusSize:
                        userProfile.CalibrationSettings.StimulusSize = GetEnumValue<CalibrationStimulusSize>(setting.GetValue<int>());
                        break;
                    case SettingId.CalibrationStimulusSpeed:
                        userProfile.CalibrationSettings.StimulusSpeed = GetEnumValue<CalibrationStimulusSpeed>(setting.GetValue<int>());
                        break;
                    case SettingId.UseCalibrationKeyboardStepthrough:
                        // Any nonzero value means true, so both 1 and -1 turn manual stepping on.
                        userProfile.CalibrationSettings.UseManualStepping = setting.GetValue<int>() != 0;
                        break;
                    case SettingId.CalibrationPointColor:
                        userProfile.CalibrationSettings.StimulusColor = ColorFromArgb(setting.GetValue<int>());
                        break;
                    case SettingId.CalibrationBackgroundColor:
                        userProfile.CalibrationSettings.BackgroundColor = ColorFromArgb(setting.GetValue<int>());
                        break;
                    case SettingId.CalibrationArea:
                        // Expects "x,y,width,height" in invariant culture, for example
                        // "0,0,1920,1080". Anything other than four numeric parts throws and gives
                        // Fail.
                        userProfile.CalibrationSettings.CalibrationArea = RectFromString(setting.GetValue<string>());
                        break;
                    case SettingId.NumCalibrationPoints:
                        userProfile.CalibrationSettings.Pattern = GetEnumValue<CalibrationPattern>(setting.GetValue<int>());
                        break;
                    case SettingId.ActiveEye:
                        userProfile.TrackedEye = GetEnumValue<TrackedEye>(setting.GetValue<int>());
                        break;
                    case SettingId.AnimateStimuli:
                        userProfile.CalibrationSettings.AnimateStimuli = setting.GetValue<int>() != 0;
                        break;
                    case SettingId.ShowCalibrationResultDialog:
                        userProfile.CalibrationSettings.ShowResultDialog = setting.GetValue<int>() != 0;
                        break;
                    case SettingId.ShowCalibrationErrorDialog:
                        userProfile.CalibrationSettings.ShowErrorDialog = setting.GetValue<int>() != 0;
                        break;
                    case SettingId.PrimaryImageStimuliPath:
                        userProfile.CalibrationSettings.PrimaryImageStimulusPath = setting.GetValue<string>();
                        break;
                    case SettingId.SecondaryImageStimuliPath:
                        userProfile.CalibrationSettings.SecondaryImageStimulusPath = setting.GetValue<string>();
                        break;
                    case SettingId.PrimaryVideoStimuliPath:
                        userProfile.CalibrationSettings.PrimaryVideoStimulusPath = setting.GetValue<string>();
                        break;
                    case SettingId.CalibrationStimuliType:
                        userProfile.CalibrationSettings.StimulusType = GetEnumValue<CalibrationStimulusType>(setting.GetValue<int>());
                        break;
                    case SettingId.TrackStatusArea:
                        userProfile.TrackStatusSettings.TrackStatusArea = RectFromString(setting.GetValue<string>());
                        break;
                    case SettingId.SystemControlWindowDockSide:
                        var intValue = setting.GetValue<int>();
                        // A negative value clears the dock side to null, and RefreshSetting
                        // reports null back as -1. A non-negative value must be a defined Dock
                        // member, or GetEnumValue throws.
                        if (intValue < 0)
                        {
                            userProfile.SystemMenuSettings.SystemControlWindowDockSide = null;
                        }
                        else
                        {
                            userProfile.SystemMenuSettings.SystemControlWindowDockSide = GetEnumValue<System.Windows.Controls.Dock>(intValue);
                        }
                        break;
                    case SettingId.CurrentUserProfile:
                        Settings.CurrentUser.SwitchTo(setting.GetValue<string>());
                        // Returns before the save below, so the profile fetched before the switch
                        // is not written back.
                        return ReturnCode.Success;
                    case SettingId.CurrentCulture:
                        // CultureInfo throws for an unknown culture name, which ends in Fail. The
                        // change is reported back through OnCurrentCultureChanged.
                        TecClient.CurrentCulture = new System.Globalization.CultureInfo(setting.GetValue<string>());
                        break;
                    case SettingId.ClientPubliclyVisible:
                        {
                            // Client-wide settings are read, edited and written back separately
                            // with UpdateSettings. The profile save after the switch still runs.
                            // Only exactly 1 means true here, so 2 sets PubliclyVisible to false,
                            // unlike the nonzero test used for the calibration flags.
                            var clientSettings = Settings.CurrentClient.GetSettings();
                            clientSettings.PubliclyVisible = setting.GetValue<int>() == 1;
                            Settings.CurrentClient.UpdateSettings(clientSettings);
                        }
                        break;
                    case SettingId.ClientSupportsWindowsControl:
                        {
                            var clientSettings = Settings.CurrentClient.GetSettings();
                            clientSettings.SupportsWindowsControl = (setting.GetValue<int>() == 1);
                            Settings.CurrentClient.UpdateSettings(clientSettings);
                        }
                        break;
                    case SettingId.WindowsControlMode:
                        userProfile.WindowsControlSettings.WindowsControlMode = GetEnumValue<WindowsControlMode>(setting.GetValue<int>());
                        break;
                    default:
                        // Reaches the outer catch, so the host receives Fail and nothing is saved.
                        throw new System.NotSupportedException("Setting not (yet) supported.");
                }//switch (id)

                // The scope chooses what is persisted. Client scope writes only
                // interactionSettings. Any other scope writes the whole profile, including the
                // interaction settings changed above.
                if (setting.Scope == SettingScope.Client)
                {
                    Settings.CurrentUser.UpdateClientInteractionSettings(TecClient.ClientName, interactionSettings);
                }
                else
                {
                    Settings.CurrentUser.UpdateProfile(userProfile);
                }
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Reads one setting's current value and pushes it to the host as a SettingChanged message
        /// whose param1 is a pointer to a marshalled SettingValue; the return code carries no
        /// value. When settingPtr is zero, a temporary block is allocated and freed right after the
        /// callback, so the host must copy the data during the call. When the caller supplies a
        /// buffer, it is filled and left in place.
        /// </summary>
        public static ReturnCode RefreshSetting(int settingId, int settingScope, System.IntPtr settingPtr)
        {
            try
            {
                LogMethodEntry(settingId, settingScope);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                // Both ints must be defined enum values; otherwise GetEnumValue throws and the
                // result is Fail before anything is read.
                var scope = GetEnumValue<SettingScope>(settingScope);
                var id = GetEnumValue<SettingId>(settingId);
                SettingScopeAttribute.ValidateScope(id, scope);

                var profile = Settings.CurrentUser.GetProfile();
                // Starts from the defaults and overrides them with either the client's or the
                // profile's interaction settings, so fields set in neither keep their default
                // values. If a field still has no value, .Value throws below and the call returns
                // Fail.
                var interactionSettings = InteractionSettings.Default;
                if (settingScope == (int)SettingScope.Client)
                {
                    interactionSettings.OverrideBy(Settings.CurrentUser.GetClientInteractionSettings(TecClient.ClientName));
                }
                else
                {
                    interactionSettings.OverrideBy(profile.InteractionSettings);
                }

                string sValue = null;
                int iValue = 0;

                switch (id)
                {
                    case SettingId.DwellFeedbackType:
                        iValue = (int)interactionSettings.FeedbackSettings.DwellFeedbackType.Value;
                        break;
                    case SettingId.StaticFeedbackType:
                        iValue = (int)interactionSettings.FeedbackSettings.StaticFeedbackType.Value;
                        break;
                    case SettingId.FeedbackIdleColor:
                        iValue = ColorToArgb(interactionSettings.FeedbackSettings.FeedbackColor.Value);
                        break;
                    case SettingId.FeedbackRadius:
                        // Halves the stored diameter, reversing the doubling in ChangeSetting; for
                        // example, 40 is reported as radius 20.
                        iValue = (int)(interactionSettings.FeedbackSettings.FeedbackSize / 2).Value;
                        break;
                    case SettingId.ActivationType:
                        iValue = (int)interactionSettings.ActivationMethod.Value;
                        break;
                    case SettingId.DwellTimeMs:
                        iValue = (int)interactionSettings.DwellTime.Value.TotalMilliseconds;
                        break;
                    case SettingId.MinBlinkDurationMs:
                        iValue = interactionSettings.BlinkSettings.MinBlinkDurationMs.Value;
                        break;
                    case SettingId.MaxBlinkDurationMs:
                        iValue = interactionSettings.BlinkSettings.MaxBlinkDurationMs.Value;
                        break;
                    case SettingId.SwitchPressDurationMs:
                        iValue = interactionSettings.SwitchSettings.ClickPressDurationMs.Value;
                        break;
                    case SettingId.SwitchRepeatDurationMs:
                        iValue = interactionSettings.SwitchSettings.ClickRepeatDurationMs.Value;
                        break;
                    case SettingId.CalibrationStimulusSize:
                        iValue = (int)profile.CalibrationSettings.StimulusSize;
                        break;
                    case SettingId.CalibrationStimulusSpeed:
                        iValue = (int)profile.CalibrationSettings.StimulusSpeed;
                        break;
                    case SettingId.UseCalibrationKeyboardStepthrough:
                        iValue = profile.CalibrationSettings.UseManualStepping ? 1 : 0;
                        break;
                    case SettingId.CalibrationPointColor:
                        iValue = ColorToArgb(profile.CalibrationSettings.StimulusColor);
                        break;
                    case SettingId.CalibrationBackgroundColor:
                        iValue = ColorToArgb(profile.CalibrationSettings.BackgroundColor);
                        break;
                    case SettingId.CalibrationArea:
                        sValue = RectToString(profile.CalibrationSettings.CalibrationArea);
                        break;
                    case SettingId.NumCalibrationPoints:
                        iValue = (int)profile.CalibrationSettings.Pattern;
                        break;
                    case SettingId.ActiveEye:
                        iValue = (int)profile.TrackedEye;
                        break;
                    case SettingId.AnimateStimuli:
                        iValue = profile.CalibrationSettings.AnimateStimuli ? 1 : 0;
                        break;
                    case SettingId.ShowCalibrationResultDialog:
                        iValue = profile.CalibrationSettings.ShowResultDialog ? 1 : 0;
                        break;
                    case SettingId.ShowCalibrationErrorDialog:
                        iValue = profile.CalibrationSettings.ShowErrorDialog ? 1 : 0;
                        break;
                    case SettingId.PrimaryImageStimuliPath:
                        sValue = profile.CalibrationSettings.PrimaryImageStimulusPath;
                        break;
                    case SettingId.SecondaryImageStimuliPath:
                        sValue = profile.CalibrationSettings.SecondaryImageStimulusPath;
                        break;
                    case SettingId.PrimaryVideoStimuliPath:
                        sValue = profile.CalibrationSettings.PrimaryVideoStimulusPath;
                        break;
                    case SettingId.CalibrationStimuliType:
                        iValue = (int)profile.CalibrationSettings.StimulusType;
                        break;
                    case SettingId.TrackStatusArea:
                        var trackStatusSettings = profile.TrackStatusSettings;
                        // An empty area returns Fail without sending any message.
                        if (trackStatusSettings.TrackStatusArea.IsEmpty)
                        {
                            return ReturnCode.Fail;
                        }
                        sValue = RectToString(trackStatusSettings.TrackStatusArea);
                        break;
                    case SettingId.SystemControlWindowDockSide:
                        // A null dock side is reported as -1, which ChangeSetting turns back into
                        // null.
                        iValue = (int)(profile.SystemMenuSettings.SystemControlWindowDockSide ?? (System.Windows.Controls.Dock)(-1));
                        break;
                    case SettingId.CurrentUserProfile:
                        sValue = Settings.CurrentUser.Name;
                        break;
                    case SettingId.CurrentCulture:
                        sValue = TecClient.CurrentCulture.Name;
                        break;
                    case SettingId.ClientPubliclyVisible:
                        iValue = Settings.CurrentClient.GetSettings().PubliclyVisible ? 1 : 0;
                        break;
                    case SettingId.ClientSupportsWindowsControl:
                        iValue = Settings.CurrentClient.GetSettings().SupportsWindowsControl ? 1 : 0;
                        break;
                    case SettingId.WindowsControlMode:
                        iValue = (int)profile.WindowsControlSettings.WindowsControlMode;
                        break;
                    default:
                        // Ids with no read path, such as FeedbackClickColor, return Fail without
                        // calling back.
                        return ReturnCode.Fail;
                }//switch (id)

                // A non-null string wins; otherwise the boxed int is sent. A string setting whose
                // value is null is therefore sent as the integer 0.
                var sv = new SettingValue(id, sValue ?? (object)iValue, scope);

                // Provide StructureToPtr with a marshalled copy of the structure data
                // by allocating an unmanaged block of memory.

                bool memAllocated = settingPtr.Equals(System.IntPtr.Zero);
                if (memAllocated)
                {
                    // The block is sized with Marshal.SizeOf of the SettingValue, so it matches
                    // what StructureToPtr writes.
                    settingPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(sv));
                }

                try
                {
                    // fDeleteOld is false, so whatever a caller-supplied buffer held before is
                    // overwritten without being released.
                    System.Runtime.InteropServices.Marshal.StructureToPtr(sv, settingPtr, false);
                    // With no callback set, InvokeMessageCallbackFunction does nothing, and the
                    // value is built and freed without being seen.
                    InvokeMessageCallbackFunction(Message.SettingChanged, settingPtr.ToInt32(), 0);
                }
                finally
                {
                    if (memAllocated)
                    {
                        // Runs only for the temporary block. With a caller buffer, the
                        // SettingValue is neither disposed nor freed here.
                        sv.Dispose();
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(settingPtr);
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Calls RefreshSetting for every SettingId whose allowed scopes include the requested one,
        /// which sends one SettingChanged message per setting in enum order. Individual return
        /// codes are ignored, so a failing setting does not stop the others and the overall result
        /// stays Success. An undefined scope int throws before any refresh and returns Fail.
        /// </summary>
        public static ReturnCode RefreshAllSettings(int settingScope)
        {
            try
            {
                LogMethodEntry();

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                var scope = GetEnumValue<SettingScope>(settingScope);

                foreach (SettingId id in System.Enum.GetValues(typeof(SettingId)))
                {
                    var scopes = SettingScopeAttribute.GetScopes(id);
                    foreach (var s in scopes)
                    {
                        if (s == scope)
                        {
                            // Call refresh for each setting in this scope.
                            RefreshSetting((int)id, (int)s, System.IntPtr.Zero);
                        }
                    }//foreach (var s in scopes)
                }//foreach (SettingId id in System.Enum.GetValues(typeof(SettingId)))
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Sets the enabled flag; OnWindowsControlIsEnabledChanged then reports the change as
        /// WindowsControlEnabledChanged.
        /// </summary>
        public static ReturnCode SetWindowsControlEnabled(bool enabled)
        {
            try
            {
                LogMethodEntry(enabled);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                WindowsControl.IsEnabled = enabled;
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        public static ReturnCode GetWindowsControlEnabled(System.IntPtr enabled)
        {
            try
            {
                LogMethodEntry(enabled);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                System.Runtime.InteropServices.Marshal.WriteByte(enabled, (byte)(WindowsControl.IsEnabled ? 1 : 0));
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Same effect as SetComponentVisible with TrackStatusWindow;
        /// OnTrackStatusVisibilityChanged reports the resulting visibility.
        /// </summary>
        public static ReturnCode SetTrackStatusVisible(bool visible)
        {
            try
            {
                LogMethodEntry(visible);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                if (visible)
                {
                    TrackStatus.Show();
                }
                else
                {
                    TrackStatus.Hide();
                }
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }
        
        /// <summary>
        /// A zero path returns Fail. Otherwise the path is read as a null-terminated string, and
        /// any load error from Calibration.LoadFromFile ends in Fail.
        /// </summary>
        public static ReturnCode LoadCalibrationFromFile(System.IntPtr pFilePath)
        {
            try
            {
                LogMethodEntry(pFilePath);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                if (pFilePath == System.IntPtr.Zero)
                {
                    return ReturnCode.Fail;
                }

                Calibration.LoadFromFile(System.Runtime.InteropServices.Marshal.PtrToStringAuto(pFilePath));
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Same pattern as LoadCalibrationFromFile, but writes the current calibration to the path.
        /// </summary>
        public static ReturnCode SaveCalibrationToFile(System.IntPtr pFilePath)
        {
            try
            {
                LogMethodEntry(pFilePath);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                if (pFilePath == System.IntPtr.Zero)
                {
                    return ReturnCode.Fail;
                }

                Calibration.SaveToFile(System.Runtime.InteropServices.Marshal.PtrToStringAuto(pFilePath));
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Joins the registered profile names with carriage returns and no trailing separator; for
        /// example, profiles A, B and C become "A\rB\rC", and no profiles give an empty string. The
        /// string is allocated with StringToHGlobalAuto, and the caller owns it and must free it as
        /// an HGlobal block. The out pointer stays zero on every non-Success return.
        /// </summary>
        public static ReturnCode GetUserProfileNames(out System.IntPtr pProfilesString)
        {
            pProfilesString = System.IntPtr.Zero;
            try
            {
                LogMethodEntry();

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                var buf = new System.Text.StringBuilder();
                foreach (var item in Settings.AllUsers.RegisteredProfiles)
                {
                    // The separator depends on the buffer length, so an empty first name is
                    // followed by the next name with no separator before it.
                    buf.Append((buf.Length > 0 ? "\r" : "") + item);
                }

                pProfilesString = System.Runtime.InteropServices.Marshal.StringToHGlobalAuto(buf.ToString());
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// A zero name pointer returns Fail. Otherwise the name is read and passed to AddProfile,
        /// and OnUserProfileAdded later reports the addition through the callback.
        /// </summary>
        public static ReturnCode CreateUserProfile(System.IntPtr pProfileName)
        {
            try
            {
                LogMethodEntry(pProfileName);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                if (pProfileName == System.IntPtr.Zero)
                {
                    return ReturnCode.Fail;
                }

                string name = System.Runtime.InteropServices.Marshal.PtrToStringAuto(pProfileName);
                Settings.AllUsers.AddProfile(name, null);

                return ReturnCode.Success;
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }
        }

        /// <summary>
        /// Mirror of CreateUserProfile. A zero pointer returns Fail, and any error from
        /// RemoveProfile is logged and returned as Fail.
        /// </summary>
        public static ReturnCode DeleteUserProfile(System.IntPtr pProfileName)
        {
            try
            {
                LogMethodEntry(pProfileName);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                if (pProfileName == System.IntPtr.Zero)
                {
                    return ReturnCode.Fail;
                }

                string name = System.Runtime.InteropServices.Marshal.PtrToStringAuto(pProfileName);
                Settings.AllUsers.RemoveProfile(name);

                return ReturnCode.Success;
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }
        }

        /// <summary>
        /// Writes one byte, 1 or 0, from EyeTracker.IsConnected. Later changes arrive as
        /// ConnectionStateChanged messages.
        /// </summary>
        public static ReturnCode IsConnected(System.IntPtr isConnected)
        {
            try
            {
                LogMethodEntry(isConnected);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                System.Runtime.InteropServices.Marshal.WriteByte(isConnected, (byte)(EyeTracker.IsConnected ? 1 : 0));
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Always writes the constant 1 as a 32-bit int, whatever tracker is attached.
        /// </summary>
        public static ReturnCode GetProductId(System.IntPtr productId)
        {
            try
            {
                LogMethodEntry(productId);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                System.Runtime.InteropServices.Marshal.WriteInt32(productId, 1);
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }

        /// <summary>
        /// Reads the caller's DalvirenCalibResult, fills it from Calibration.Current and writes it
        /// back, so the caller's memory must already be laid out as that structure. Target point i
        /// goes to TargetPoints[i]. The samples for all points are packed one after another into
        /// DataLeftEye.Data and DataRightEye.Data, with a separate running index for each eye.
        /// </summary>
        public static ReturnCode GetCalibResult(System.IntPtr calibResult)
        {
            try
            {
                LogMethodEntry(calibResult);

                if (!EnsureInitialized())
                {
                    return ReturnCode.NotInitialized;
                }
                if (!TecClient.IsOnMainThread())
                {
                    return ReturnCode.WrongThread;
                }

                var dalvirenCalibResult = (DalvirenCalibResult)System.Runtime.InteropServices.Marshal.PtrToStructure(calibResult, typeof(DalvirenCalibResult));
                var current = Calibration.Current;
                // The comparison is by reference against the shared Empty instance; with no
                // calibration it returns Fail and leaves the caller's memory unchanged.
                if (ReferenceEquals(current, CalibrationResult.Empty))
                {
                    return ReturnCode.Fail;
                }

                dalvirenCalibResult.IsOneEyed = current.IsOneEyed ? 1 : 0;
                dalvirenCalibResult.DetectedEyes = (int)current.DetectedEye;
                dalvirenCalibResult.Grade = current.Grade;
                dalvirenCalibResult.TargetPointCount = current.CalibrationPoints.Count;

                int leftEyeDataCount = 0;
                int rightEyeDataCount = 0;

                for (int i = 0; i < current.CalibrationPoints.Count; i++)
                {
                    dalvirenCalibResult.TargetPoints[i].X = (float)current.CalibrationPoints[i].X;
                    dalvirenCalibResult.TargetPoints[i].Y = (float)current.CalibrationPoints[i].Y;

                    // Count briefly holds this point's sample count as the inner loop bound. For
                    // example, with 3 then 4 left samples, point 0 fills Data[0..2] and point 1
                    // fills Data[3..6].
                    dalvirenCalibResult.DataLeftEye.Count = current.DataLeftEye[current.CalibrationPoints[i]].Count;
                    for (int j = 0; j < dalvirenCalibResult.DataLeftEye.Count; j++)
                    {
                        dalvirenCalibResult.DataLeftEye.Data[leftEyeDataCount].TargetPoint.X = dalvirenCalibResult.TargetPoints[i].X;
                        dalvirenCalibResult.DataLeftEye.Data[leftEyeDataCount].TargetPoint.Y = dalvirenCalibResult.TargetPoints[i].Y;
                        dalvirenCalibResult.DataLeftEye.Data[leftEyeDataCount].ResultPoint.X = (float)current.DataLeftEye[current.CalibrationPoints[i]][j].X;
                        dalvirenCalibResult.DataLeftEye.Data[leftEyeDataCount].ResultPoint.Y = (float)current.DataLeftEye[current.CalibrationPoints[i]][j].Y;
                        leftEyeDataCount++;
                    }

                    dalvirenCalibResult.DataRightEye.Count = current.DataRightEye[current.CalibrationPoints[i]].Count;
                    for (int j = 0; j < dalvirenCalibResult.DataRightEye.Count; j++)
                    {
                        dalvirenCalibResult.DataRightEye.Data[rightEyeDataCount].TargetPoint.X = dalvirenCalibResult.TargetPoints[i].X;
                        dalvirenCalibResult.DataRightEye.Data[rightEyeDataCount].TargetPoint.Y = dalvirenCalibResult.TargetPoints[i].Y;
                        dalvirenCalibResult.DataRightEye.Data[rightEyeDataCount].ResultPoint.X = (float)current.DataRightEye[current.CalibrationPoints[i]][j].X;
                        dalvirenCalibResult.DataRightEye.Data[rightEyeDataCount].ResultPoint.Y = (float)current.DataRightEye[current.CalibrationPoints[i]][j].Y;
                        rightEyeDataCount++;
                    }
                }

                // Replaces the last per-point count with the running total, 7 in that example.
                dalvirenCalibResult.DataLeftEye.Count = leftEyeDataCount;
                dalvirenCalibResult.DataRightEye.Count = rightEyeDataCount;

                // Copies the filled structure back over the caller's block; fDeleteOld is false,
                // so nothing previously there is released.
                System.Runtime.InteropServices.Marshal.StructureToPtr(dalvirenCalibResult, calibResult, false);
            }
            catch (System.Exception ex)
            {
                LogMethodException(ex);
                return ReturnCode.Fail;
            }

            return ReturnCode.Success;
        }
    }//public static partial class EntryPoint
}
