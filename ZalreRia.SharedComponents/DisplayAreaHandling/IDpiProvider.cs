namespace ZalreRia.SharedComponents.DisplayAreaHandling
{
    /// <summary>
    /// Gives the dots per inch of a screen; defaultDpi is the value meant when nothing else is
    /// known.
    /// </summary>
    public interface IDpiProvider
    {
        int GetCurrentScreenDpi(int defaultDpi);

        int GetVirtualScreenDpi(int defaultDpi);
    }
}
