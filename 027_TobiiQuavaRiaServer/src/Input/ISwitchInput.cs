/*
 * Contract for switch input. Click handlers are registered per button, and it exposes device info,
 * filter options, and click repeat and press durations held as long values.
 */
namespace Tobii.QuavaRia.Server.Input
{
    using System;
    using System.Collections.ObjectModel;

    using Tobii.QuavaRia.PlatformServices.Input;

    public interface ISwitchInput : IInputMethod
    {
        void AddClickHandler(SwitchButton button, EventHandler<InputDeviceEventArgs> handler);

        void RemoveClickHandler(SwitchButton button, EventHandler<InputDeviceEventArgs> handler);

        ReadOnlyCollection<InputDeviceInfo> DeviceInfo { get; }

        InputDeviceFilterOptions FilterOptions { get; set; }
        long ClickRepeatDurationMs { get; set; }
        long ClickPressDurationMs { get; set; }
    }

    /// <summary>
    /// There are eight buttons, and each one is a separate key for AddClickHandler and
    /// RemoveClickHandler.
    /// </summary>
    public enum SwitchButton
    {
        Button1, Button2, Button3, Button4, Button5, Button6, Button7, Button8
    }
}
