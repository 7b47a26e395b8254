namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    /// <summary>
    /// Processor architecture as SYSTEM_INFO reports it.
    /// </summary>
    public enum CpuArchitecture : ushort
    {
        IntelX86 = 0,
        Ia64 = 6,
        X64 = 9,
        Unknown = 0xffff
    }
}
