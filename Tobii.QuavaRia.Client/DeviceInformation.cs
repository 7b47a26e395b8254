namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The connected eye tracker as the server describes it.
    /// </summary>
    public class DeviceInformation
    {
        public string SerialNumber { get; set; } = string.Empty;
        public string FirmwareVersion { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
    }
}
