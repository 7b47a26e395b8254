using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Input;

namespace Tobii.QuavaRia.Server.Input
{
    // Represents general notion of input.

    public abstract class InputMethod : IInputMethod
    {
        /// <summary>
        /// Every device load, enable change and handler registration goes through this manager; it
        /// is also the source of the Clear and Loaded events subscribed in the constructor.
        /// </summary>
        readonly IInputManager _inputManager;
        /// <summary>
        /// Handlers keyed by key code plus modifiers; a null value means every handler for that key
        /// has been removed.
        /// </summary>
        readonly Dictionary<InputClickInfo, EventHandler<InputDeviceEventArgs>> _map = new Dictionary<InputClickInfo, EventHandler<InputDeviceEventArgs>>();
        readonly List<InputDeviceInfo> _deviceInfo = new List<InputDeviceInfo>();
        readonly IErrorReportingService _errorReportingService;

        bool _enabled;
        bool _enabledTemp;
        InputDeviceFilterOptions _filterOptions;
        /// <summary>
        /// These two durations belong to this input method and are applied to its own devices.
        /// </summary>
        long _clickRepeatDurationMs;
        long _clickPressDurationMs;
        event EventHandler<InputDeviceEventArgs> _Click;
        bool _tempIsSetForNextLoad;

        protected InputMethod(IInputManager inputManager, IErrorReportingService errorReportingService)
        {
            if (inputManager == null)
                throw new ArgumentNullException("inputManager");

            if (errorReportingService == null)
                throw new ArgumentNullException("errorReportingService");

            _inputManager = inputManager;
            // Falls back to a plain SynchronizationContext when none is current; its Post runs the
            // callback on a thread-pool thread rather than the creating thread.
            Context = System.Threading.SynchronizationContext.Current ?? new System.Threading.SynchronizationContext();
            DeviceType = InputDeviceType.Unknown;
            _errorReportingService = errorReportingService;
             // The constructor subscribes to manager events and never unsubscribes, so the manager
             // keeps every input method alive.
             _inputManager.Clear += OnInputManagerClear;
            _inputManager.Loaded += OnInputManagerLoaded;
        }

        // Gets the type of device this input method is loaded for.
        public InputDeviceType DeviceType { get; private set; }

        public ReadOnlyCollection<InputDeviceInfo> DeviceInfo
        {
            get
            {
                return _deviceInfo.AsReadOnly();
            }
        }

        protected System.Threading.SynchronizationContext Context { get; private set; }

        // Get/set whether this input method is currently in effect or not.
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Devices are touched only on a real change; setting the same value again is a
                // no-op.
                if (value != _enabled)
                {
                    for (int i = 0; i < _deviceInfo.Count; ++i)
                    {
                        try
                        {
                            // A failure on one device is logged and the loop goes on, so the flag
                            // below can be set even when some devices did not follow it.
                            _inputManager.SetDeviceEnabled(_deviceInfo[i], value);
                        }
                        catch (Exception exc)
                        {
                            _errorReportingService.LogError(string.Format("Failed to set the enabled state of input device {0} {1} to {2}.", _deviceInfo[i].DeviceType,  _deviceInfo[i].DeviceName,  value), exc);
                        }
                    }
                    _enabled = value;
                }
            }
        }

        // Get/set input filter options to use for thie input method.
        public InputDeviceFilterOptions FilterOptions
        {
            get
            {
                return _filterOptions;
            }
            set
            {
                for (int i = 0; i < _deviceInfo.Count; ++i)
                {
                    // Devices loaded at this moment get the value here; devices reloaded later get
                    // it in OnInputManagerLoaded.
                    _inputManager.GetDeviceConfiguration(_deviceInfo[i]).FilterOptions = value;
                }
                _filterOptions = value;
            }
        }

        // Get/set the click repeat duration to use. Set this period to 1.5 seconds if you intend to use clicks with dwell press type.
        public long ClickRepeatDurationMs
        {
            get
            {
                return _clickRepeatDurationMs;
            }
            set
            {
                for (int i = 0; i < _deviceInfo.Count; ++i)
                {
                    _inputManager.GetDeviceConfiguration(_deviceInfo[i]).ClickRepeatDurationMs = value;
                }
                _clickRepeatDurationMs = value;
            }
        }

        // Get/set the click press duration to use. Set this period to 1.5 seconds if you intend to use clicks with dwell press type.
        public long ClickPressDurationMs
        {
            get
            {
                return _clickPressDurationMs;
            }
            set
            {
                for (int i = 0; i < _deviceInfo.Count; ++i)
                {
                    _inputManager.GetDeviceConfiguration(_deviceInfo[i]).ClickPressDurationMs = value;
                }
                _clickPressDurationMs = value;
            }
        }

        // Add a global click handler that is always called for any click on the device.
        //
        // Parameters:
        //   handler:
        //     The handler of the global click.
        public void AddGlobalClickHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            _Click += handler;
        }

        // Removes a global click handler.
        //
        // Parameters:
        //   handler:
        //     The event handler to remove.
        public void RemoveGlobalClickHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            _Click -= handler;
        }

        protected void LoadDevices(InputDeviceType deviceType)
        {
            DeviceType = deviceType;

            // Device information is read from the manager's cache, so the cache must be filled
            // before it is queried.
            if (!_inputManager.IsLoaded)
            {
                _inputManager.RefreshDevices();
            }

            // remove all old handlers
            for (int i = 0; i < _deviceInfo.Count; ++i)
            {
                // Handlers come off the old device list before it is replaced, otherwise a reload
                // would leave duplicate handlers on devices that are still present.
                _inputManager.RemoveClickHandler(_deviceInfo[i], OnDeviceClick);

                // This checks the new device type, not the old one, so move handlers are removed
                // only when reloading for Mouse.
                if (deviceType == InputDeviceType.Mouse)
                    _inputManager.RemoveRawInputHandler(_deviceInfo[i], OnDeviceMove);
            }

            _deviceInfo.Clear();

            _deviceInfo.AddRange(_inputManager.GetCachedDeviceInformation(deviceType));

            if (_deviceInfo.Count == 0)
            {
                _errorReportingService.LogInfoFormat("No devices found for device type {0}", deviceType);
            }
            else
            {
                // add new handlers
                for (int i = 0; i < _deviceInfo.Count; ++i)
                {
                    _inputManager.AddClickHandler(_deviceInfo[i], OnDeviceClick);

                    if (deviceType == InputDeviceType.Mouse)
                        _inputManager.AddRawInputHandler(_deviceInfo[i], OnDeviceMove);
                }
            }

            // Restores the enabled state saved by OnInputManagerClear once the devices are back.
            // It is applied after the handlers are attached, so the new device list is the one
            // enabled.
            if (_tempIsSetForNextLoad)
            {
                Enabled = _enabledTemp;
                _tempIsSetForNextLoad = false;
            }
        }


        protected virtual void AddClickHandler(int value, int modifiers, bool tryConsumeClick, EventHandler<InputDeviceEventArgs> handler)
        {
            // create key
            InputClickInfo key = new InputClickInfo
            {
                KeyCode = value,
                Modifiers = modifiers,
                TryConsumeClick = tryConsumeClick
            };

            // A key whose handlers were all removed stays in the map with a null value, so null is
            // handled the same as a missing key.
            if (_map.ContainsKey(key) == false || _map[key] == null)
                _map[key] = handler;
            else
                _map[key] = _map[key] + handler;

            // Update the device configuration to specify what keys we are wanting clicks for.
            for (int i = 0; i < _deviceInfo.Count; ++i)
            {
                // Supported input is registered with TryConsumeClick set, but RemoveClickHandler
                // and OnClick build keys without it; whether those match depends on how
                // InputClickInfo compares.
                _inputManager.GetDeviceConfiguration(_deviceInfo[i]).AddSupportedInput(key);
            }
        }

        protected virtual void RemoveClickHandler(int value, int modifiers, EventHandler<InputDeviceEventArgs> handler)
        {
            // create key
            InputClickInfo key = new InputClickInfo
            {
                KeyCode = value,
                Modifiers = modifiers
            };

            // remove handler from list
            if (_map.ContainsKey(key))
            {
                if (_map[key] != null)
                    _map[key] = _map[key] - handler;

                // remove input if no other handlers are registered for it
                if (_map[key] == null)
                {
                    for (int i = 0; i < _deviceInfo.Count; ++i)
                    {
                        _inputManager.GetDeviceConfiguration(_deviceInfo[i]).RemoveSupportedInput(key);
                    }
                }
            }
        }

        // called when a button click occurs, bypasses filters. Handlers are only called if the correct key is pressed. If
        // the key is not mockable, the key is sent to the computer and then the handler is called.
        //
        // Parameters:
        //   e:
        //     An InputdeviceEventArgs that contains the event data.
        protected virtual void OnClick(InputDeviceEventArgs e)
        {
            // Lookup uses only the key code and modifiers.
            InputClickInfo info = new InputClickInfo { KeyCode = (int)e.ButtonValue, Modifiers = e.Modifiers };

            if (_map.ContainsKey(info))
            {
                EventHandler<InputDeviceEventArgs> handler = _map[info];
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected virtual void OnGlobalClick(InputDeviceEventArgs e)
        {
            // The delegate is copied first so a handler removed on another thread cannot make it
            // null between the check and the call.
            var handler = _Click;
            if (handler != null)
                handler(this, e);
        }

        void OnMove(InputDeviceEventArgs e)
        {
            // Move events arrive with the button value used by MouseInput.AddMoveHandler, which
            // registers under key code 0 with no modifiers.
            InputClickInfo info = new InputClickInfo { KeyCode = (int)e.ButtonValue, Modifiers = e.Modifiers };

            if (_map.ContainsKey(info))
            {
                EventHandler<InputDeviceEventArgs> handler = _map[info];
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected virtual void OnInputManagerClear(object sender, EventArgs e)
        {
            /// save the enabled state, then disable it to ensure no
            /// clicks are sent while clearing and reloading devices.
            if (_tempIsSetForNextLoad)
                return;

            _enabledTemp = Enabled;
            _tempIsSetForNextLoad = true;
            Enabled = false;
        }

        protected virtual void OnInputManagerLoaded(object sender, EventArgs e)
        {
            // attach handlers based on the device type we are interested in
            if (DeviceType != InputDeviceType.Unknown)
            {
                LoadDevices(DeviceType);

                // Update the device configuration to specify what keys we are wanting clicks for.
                for (int i = 0; i < _deviceInfo.Count; ++i)
                {
                    var config = _inputManager.GetDeviceConfiguration(_deviceInfo[i]);
                    config.FilterOptions = _filterOptions;
                    config.ClickRepeatDurationMs = _clickRepeatDurationMs;
                    config.ClickPressDurationMs = _clickPressDurationMs;
                    // Supported inputs are added again because reloaded devices start with a new
                    // configuration that has no keys.
                    foreach (KeyValuePair<InputClickInfo, EventHandler<InputDeviceEventArgs>> entry in _map)
                    {
                        if (entry.Value != null)
                            config.AddSupportedInput(entry.Key);
                    }
                }
            }
            else
            {
                _errorReportingService.LogError("InputMethod exists that has not been loaded for device type");
            }
        }

        protected void OnDeviceClick(object sender, InputDeviceEventArgs e)
        {
            // Raising an event that should be raised in a synchronized method.
            Context.Post((a) => { OnClick(e); OnGlobalClick(e); }, null);
        }

        void OnDeviceMove(object sender, InputDeviceEventArgs e)
        {
            // Raw input also carries non-move triggers; only moves are passed on.
            if (e.Trigger == InputDeviceEvent.Move)
                OnMove(e);
        }
    }
}
