/*
 * Event arguments carrying a CultureInfo, which is set once in the constructor and read-only for
 * handlers.
 */
namespace Tobii.QuavaRia.EyeControlOptions.Utilities
{
    using System;
    using System.Globalization;

    public class CultureInfoEventArgs : EventArgs
    {
        public CultureInfo CultureInfo { get; private set; }

        public CultureInfoEventArgs(CultureInfo cultureInfo)
        {
            this.CultureInfo = cultureInfo;
        }
    }
}
