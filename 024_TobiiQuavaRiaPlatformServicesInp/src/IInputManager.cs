using System;

namespace Tobii.QuavaRia.PlatformServices.Input
{
    /// <summary>
    /// Manages input devices.
    /// </summary>
    public interface IInputManager
    {
        event EventHandler<EventArgs> Clear;

        event EventHandler<EventArgs> Loaded;

        bool IsLoaded { get; }

        void RefreshDevices();

        InputDeviceInfo[] GetCachedDeviceInformation(InputDeviceType deviceType);

        InputDeviceConfig GetDeviceConfiguration(InputDeviceInfo deviceInfo);

        InputDevice GetDevice(InputDeviceInfo deviceInfo);

        void AddClickHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler);

        void AddRawInputHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler);

        void RemoveClickHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler);

        void RemoveRawInputHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler);

        void SetDeviceEnabled(InputDeviceInfo deviceInfo, bool enabled);
    }
}
