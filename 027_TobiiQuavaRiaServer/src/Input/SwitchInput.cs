using System;
using System.Collections.Generic;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.PlatformServices.Input;

namespace Tobii.QuavaRia.Server.Input
{
    // Switch based input.
    public sealed class SwitchInput : InputMethod, ISwitchInput
    {
        readonly IInputManager _inputManager;
        /// <summary>
        /// Per-device handler table. Nothing in this class adds entries to the inner dictionaries,
        /// so they stay empty unless filled elsewhere.
        /// </summary>
        readonly Dictionary<InputDeviceInfo, Dictionary<InputClickInfo, EventHandler<InputDeviceEventArgs>>> _map;

        public SwitchInput(IInputManager inputManager, IErrorReportingService errorReportingService)
            : base(inputManager, errorReportingService)
        {
            _inputManager = inputManager;
            _map = new Dictionary<InputDeviceInfo, Dictionary<InputClickInfo, EventHandler<InputDeviceEventArgs>>>();
            LoadDevices(InputDeviceType.Switch);

            // Only devices present at construction get a table; devices that appear after a reload
            // have none.
            foreach (var info in DeviceInfo)
            {
                _map.Add(info, new Dictionary<InputClickInfo, EventHandler<InputDeviceEventArgs>>());
            }
        }



        // Add a button click handler.
        //
        // Parameters:
        //   key:
        //     The key of the global click.
        //
        // Parameters:
        //   handler:
        //     The handler of the click.
        public void AddClickHandler(SwitchButton button, EventHandler<InputDeviceEventArgs> handler)
        {
            base.AddClickHandler((int)button, 0, false, handler);
        }



        // Removes a button click handler.
        //
        // Parameters:
        //   key:
        //     The key of the click.
        //
        // Parameters:
        //   handler:
        //     The event handler to remove.
        public void RemoveClickHandler(SwitchButton button, EventHandler<InputDeviceEventArgs> handler)
        {
            base.RemoveClickHandler((int)button, 0, handler);
        }

        // called when a button click occurs, bypasses filters. Handlers are only called if the correct key is pressed. If
        // the key is not mockable, the key is sent to the computer and then the handler is called.
        //
        // Parameters:
        //   e:
        //     An InputdeviceEventArgs that contains the event data.
        protected override void OnClick(InputDeviceEventArgs e)
        {
            // some kioware devices invert the first two buttons, which wreaks havoc with the eye widgets.
            // these devices have the VIDs/PIDs listed below.
            if (e.ButtonValue >= 2)
            {
                if ((string.Compare(e.DeviceInfo.Pid, "1120", true) == 0 && string.Compare(e.DeviceInfo.Vid, "07c0", true) == 0) // used by IntelliKeys
                    ||
                    (string.Compare(e.DeviceInfo.Pid, "1030", true) == 0 && string.Compare(e.DeviceInfo.Vid, "1345", true) == 0) // used by Speech Stick and IOS Switch
                    )
                    return;
            }
            
            base.OnClick(e);

            if (_map.ContainsKey(e.DeviceInfo))
            {
                InputClickInfo info = new InputClickInfo { KeyCode = (int)e.ButtonValue, Modifiers = 0 };

                // The inner dictionary's count is compared with the key code as a bound before
                // indexing; the indexer throws if the key is not present.
                if (_map[e.DeviceInfo].Count > info.KeyCode)
                {
                    EventHandler<InputDeviceEventArgs> handler = _map[e.DeviceInfo][info];
                    if (handler != null)
                    {
                        handler(this, e);
                    }
                }
            }
        }

        protected override void OnGlobalClick(InputDeviceEventArgs e)
        {
            // some kioware devices invert the first two buttons, which wreaks havoc with the eye widgets.
            // these devices have the VIDs/PIDs listed below.
            if (e.ButtonValue >= 2)
            {
                if ((string.Compare(e.DeviceInfo.Pid, "1120", true) == 0 && string.Compare(e.DeviceInfo.Vid, "07c0", true) == 0) // used by IntelliKeys
                    ||
                    (string.Compare(e.DeviceInfo.Pid, "1030", true) == 0 && string.Compare(e.DeviceInfo.Vid, "1345", true) == 0) // used by Speech Stick and IOS Switch
                    )
                    return;
            }
            base.OnGlobalClick(e);
        }

        protected override void OnInputManagerLoaded(object sender, EventArgs e)
        {
            // The base reloads devices and restores supported keys; per-device keys are then added
            // on top.
            base.OnInputManagerLoaded(sender, e);

            // attach handlers based on the device type we are interested in
            foreach (var info in DeviceInfo)
            {
                if (_map.ContainsKey(info))
                {
                    foreach (var clickInfo in _map[info].Keys)
                    {
                        _inputManager.GetDeviceConfiguration(info).AddSupportedInput(clickInfo);
                    }
                }
            }
        }
    }
}
