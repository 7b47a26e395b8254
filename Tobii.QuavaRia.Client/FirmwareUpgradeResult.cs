namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Outcome of a firmware upgrade.
    /// </summary>
    public enum FirmwareUpgradeResult
    {
        Success,
        BadFile,
        Error
    }
}
