namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    /// <summary>
    /// The Windows editions OsInfo tells apart.
    /// </summary>
    public enum OsPlatform
    {
        Unknown,
        Windows2000,
        Windows2000Server,
        WindowsXp,
        WindowsXpTabletPcEdition,
        WindowsXpMediaCenterEdition,
        WindowsXpStarterEdition,
        WindowsServer2003,
        WindowsServer2003R2,
        WindowsVista,
        WindowsServer2008,
        Windows7,
        WindowsServer2008R2,
        Windows8,
        Windows8Point1,
        Windows10
    }
}
