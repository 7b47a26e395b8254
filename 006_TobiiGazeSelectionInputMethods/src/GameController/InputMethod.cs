/*
 * Keeps the input manager's devices wired to this input method: it enables or disables the devices
 * as a group and relays their events to handlers registered on the method. The constructor
 * subscribes to the manager's Clear and Loaded events, so each reload runs as Clear (save the
 * enabled state, then disable) followed by Loaded (rebuild the device list, rewire per-device
 * handlers, restore the saved state). Clicks are posted to the synchronization context captured at
 * construction, while Move events are relayed on the thread that raises them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.InputMethods.GameController
{
    /// <summary>
    /// Abstract class representing an input method.
    /// </summary>
    public abstract class InputMethod
    {
        private readonly IInputManager _inputManager;
        /// <summary>
        /// Every access locks this list. OnClick and OnMove invoke a copy taken under that lock, so
        /// handlers can be added or removed during delivery without disturbing the loop.
        /// </summary>
        private readonly IList<EventHandler<InputDeviceEventArgs>> _clickHandlers;
        private readonly List<InputDeviceInfo> _deviceInfo;
        private bool _enabled;
        /// <summary>
        /// Enabled state saved by OnInputManagerClear and reapplied at the end of
        /// LoadGameControllerDevices, so a reload keeps the previous setting.
        /// </summary>
        private bool _enabledTemp;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected InputMethod(IInputManager inputManager)
        {
            if (inputManager == null)
            {
                throw new ArgumentNullException("inputManager");
            }

            _inputManager = inputManager;
            // With no current context, a default one is used, and its Post queues work to the
            // thread pool.
            Context = SynchronizationContext.Current ?? new SynchronizationContext();

            _clickHandlers = new List<EventHandler<InputDeviceEventArgs>>();
            _deviceInfo = new List<InputDeviceInfo>();

            _inputManager.Clear += OnInputManagerClear;
            _inputManager.Loaded += OnInputManagerLoaded;
        }

        /// <summary>
        /// Gets collection of device information.
        /// </summary>
        public ReadOnlyCollection<InputDeviceInfo> DeviceInfo
        {
            get { return _deviceInfo.AsReadOnly(); }
        }

        /// <summary>
        /// Gets or sets additional property for enabling and disabling input events. 
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Only a change is pushed to the devices. OnInputManagerClear forces false first,
                // so the restore after a reload counts as a change whenever the saved state was
                // true.
                if (value != _enabled)
                {
                    for (var i = 0; i < _deviceInfo.Count; i++)
                    {
                        // A device that throws is logged and skipped, the loop moves on to the
                        // rest, and _enabled is still updated afterwards.
                        try
                        {
                            _inputManager.SetDeviceEnabled(_deviceInfo[i], value);

                        }
                        catch (Exception ex)
                        {
                            Log.Debug("Failed to set the enabled state of input device " + _deviceInfo[i].DeviceName + " " + _deviceInfo[i].DeviceName + " to " + value, ex);
                        }
                    }

                    _enabled = value;
                }
            }
        }

        /// <summary>
        /// The context that raising events should be sent in. Initial sync context.
        /// </summary>
        protected SynchronizationContext Context { get; private set; }

        /// <summary>
        /// Loads input devices using Microsoft Direct Input.
        /// </summary>
        protected void LoadGameControllerDevices()
        {
            // First call: RefreshDevices makes the manager clear and load. Its Loaded event then
            // re-enters this method through OnInputManagerLoaded, and this time the else branch
            // runs.
            if (!_inputManager.IsLoaded)
            {
                // Initialize...
                _inputManager.RefreshDevices();
            }
            else
            {
                // Clear...
                for (var i = 0; i < _deviceInfo.Count; i++)
                {
                    // Removing a handler for a device the manager no longer holds does nothing, so
                    // stale entries left by a clear raise no exception.
                    _inputManager.RemoveClickHandler(_deviceInfo[i], OnDeviceClick);
                    _inputManager.RemoveRawInputHandler(_deviceInfo[i], OnDeviceMove);
                }

                _deviceInfo.Clear();

                // Set handlers...
                _deviceInfo.AddRange(_inputManager.GetCachedDeviceInformation());

                if (_deviceInfo.Count == 0)
                {
                    Log.Info("No devices found for device");
                }
                else
                {
                    for (var j = 0; j < _deviceInfo.Count; j++)
                    {
                        // These add calls throw for unknown devices, but every entry here was just
                        // read from the manager's cache.
                        _inputManager.AddClickHandler(_deviceInfo[j], OnDeviceClick);
                        _inputManager.AddRawInputHandler(_deviceInfo[j], OnDeviceMove);
                    }
                }

                Enabled = _enabledTemp;
            }
        }

        /// <summary>
        /// Add click handler.
        /// </summary>
        protected virtual void AddClickHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            lock (_clickHandlers)
            {
                // A handler registered twice is still invoked only once per event.
                if (!_clickHandlers.Contains(handler))
                {
                    _clickHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Remove click handler.
        /// </summary>
        protected virtual void RemoveClickHandler(EventHandler<InputDeviceEventArgs> handler)
        {
            lock (_clickHandlers)
            {
                if (_clickHandlers.Contains(handler))
                {
                    _clickHandlers.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Forwards a click, only called on allowed click events.
        /// </summary>
        protected virtual void OnClick(InputDeviceEventArgs e)
        {
            List<EventHandler<InputDeviceEventArgs>> handlers;
            lock (_clickHandlers)
            {
                handlers = new List<EventHandler<InputDeviceEventArgs>>(_clickHandlers);
            }

            foreach (var handler in handlers)
            {
                if (handler != null)
                {
                    handler.Invoke(this, e);
                }
            }
        }

        /// <summary>
        /// Virtual. Occurs when InputManager has been cleared.
        /// </summary>
        protected virtual void OnInputManagerClear(object sender, EventArgs e)
        {
            // The order matters: reading Enabled after disabling would always save false, and the
            // devices would come back disabled after the reload.
            _enabledTemp = Enabled;
            Enabled = false;
        }

        /// <summary>
        /// Virtual. Occurs when InputManager has been loaded.
        /// </summary>
        protected virtual void OnInputManagerLoaded(object sender, EventArgs e)
        {
            LoadGameControllerDevices();
        }

        /// <summary>
        /// Event for when a device registers a click.
        /// </summary>
        protected void OnDeviceClick(object sender, InputDeviceEventArgs e)
        {
            // Post returns at once, so the device's delivery thread does not wait for the
            // handlers.
            Context.Post(delegate { OnClick(e); }, null);
        }

        /// <summary>
        /// Forwards a move, only called on allowed raw input events.
        /// </summary>
        private void OnMove(InputDeviceEventArgs e)
        {
            // Move events go to the same handler list as clicks, through a copy taken under its
            // lock.
            List<EventHandler<InputDeviceEventArgs>> handlers;
            lock (_clickHandlers)
            {
                handlers = new List<EventHandler<InputDeviceEventArgs>>(_clickHandlers);
            }

            foreach (var handler in handlers)
            {
                if (handler != null)
                {
                    handler.Invoke(this, e);
                }
            }
        }

        private void OnDeviceMove(object sender, InputDeviceEventArgs e)
        {
            // Only Move passes here, since button changes reach handlers through OnDeviceClick;
            // unlike clicks, this call is not posted to Context.
            if (e.Trigger == InputDeviceEvent.Move)
            {
                OnMove(e);
            }
        }
    }
}
