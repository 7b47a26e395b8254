/*
 * Groups keyboard, mouse and switch input behind one USB-device-aware object.
 */
namespace Tobii.QuavaRia.Server.Input
{
    using Tobii.QuavaRia.PlatformServices.Usb;

    public interface IInputAggregator : IUsbDeviceAware
    {
        KeyboardInput Keyboard { get; }

        IMouseInput Mouse { get; }

        ISwitchInput Switch { get; }
    }
}
