namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// Scales by the current screen's DPI over the 96 DPI that one display independent unit is
    /// defined by; the DPI is asked of the provider on every conversion.
    /// </summary>
    public class DiuConverter : IDiuConverter
    {
        public const int DefaultDpi = 96;

        private readonly IDpiProvider _dpiProvider;

        public DiuConverter()
            : this(ScreenDpiProvider.Instance)
        {
        }

        public DiuConverter(IDpiProvider dpiProvider)
        {
            _dpiProvider = dpiProvider;
        }

        public double CurrentScreenDpiScaleFactor
        {
            get { return (double)_dpiProvider.GetCurrentScreenDpi(DefaultDpi) / DefaultDpi; }
        }

        public double ConvertDiuToPixel(double diu)
        {
            return diu * CurrentScreenDpiScaleFactor;
        }

        public double ConvertPixelToDiu(double pixel)
        {
            return pixel / CurrentScreenDpiScaleFactor;
        }
    }
}
