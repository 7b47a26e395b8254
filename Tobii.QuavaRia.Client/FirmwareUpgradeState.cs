namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// State of a firmware upgrade as the settings app shows it.
    /// </summary>
    public enum FirmwareUpgradeState
    {
        Idle,
        Upgrading,
        Succeeded,
        Failed
    }
}
