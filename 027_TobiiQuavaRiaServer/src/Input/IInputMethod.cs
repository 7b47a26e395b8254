/*
 * Common shape of an input method: its device type and enabled flag.
 */
namespace Tobii.QuavaRia.Server.Input
{
    using Tobii.QuavaRia.PlatformServices.Input;

    public interface IInputMethod
    {
        InputDeviceType DeviceType { get; }

        bool Enabled { get; set; }
    }
}
