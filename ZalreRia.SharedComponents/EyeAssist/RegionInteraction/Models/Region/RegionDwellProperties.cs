using System;

namespace ZalreRia.EyeAssist.RegionInteraction.Models.Region
{
    /// <summary>
    /// How long a dwell on a region takes; the feedback animation runs for this time.
    /// </summary>
    public class RegionDwellProperties
    {
        public RegionDwellProperties(int dwellTimeMilliseconds)
        {
            DwellTime = TimeSpan.FromMilliseconds(dwellTimeMilliseconds);
        }

        public TimeSpan DwellTime { get; private set; }
    }
}
