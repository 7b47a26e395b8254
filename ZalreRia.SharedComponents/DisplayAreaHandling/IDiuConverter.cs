namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// Converts between display independent units (96 per inch) and pixels of the current screen.
    /// </summary>
    public interface IDiuConverter
    {
        double CurrentScreenDpiScaleFactor { get; }

        double ConvertDiuToPixel(double diu);

        double ConvertPixelToDiu(double pixel);
    }
}
