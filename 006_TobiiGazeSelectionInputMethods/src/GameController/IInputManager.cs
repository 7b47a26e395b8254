/*
 * Declares the contract for an input device manager: loading, refreshing and clearing a device
 * list, looking devices up by their info, attaching and detaching click and raw-input handlers per
 * device, and keeping a per-device enabled flag and integer identifier.
 */
using System;

namespace Tobii.GazeSelection.InputMethods.GameController
{
    public interface IInputManager
    {
        event EventHandler<EventArgs> Clear;

        event EventHandler<EventArgs> Loaded;

        bool IsLoaded { get; }

        void ClearDevices();

        void RefreshDevices();

        void LoadDevices(InputDeviceInfo[] devices);

        /// <summary>
        /// This and GetDeviceInformation return the same array type; the interface leaves it to
        /// implementers how the cached list differs from a fresh one.
        /// </summary>
        InputDeviceInfo[] GetCachedDeviceInformation();

        InputDeviceInfo[] GetDeviceInformation();

        InputDevice GetDevice(InputDeviceInfo deviceInfo);

        void AddClickHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler);

        void AddRawInputHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler);


        void RemoveClickHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler);


        void RemoveRawInputHandler(InputDeviceInfo deviceInfo, EventHandler<InputDeviceEventArgs> handler);

        void SetDeviceEnabled(InputDeviceInfo deviceInfo, bool enabled);

        bool IsDeviceEnabled(InputDeviceInfo deviceInfo);

        int GetUniqueIdentifierForDevice(InputDeviceInfo deviceInfo);
    }
}
