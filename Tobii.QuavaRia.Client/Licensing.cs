namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's licence manager window.
    /// </summary>
    public static class Licensing
    {
        public static void OpenLicenseManager(bool showActivationKey)
        {
            TecClient.Call(s => s.ShowLicenseManager(showActivationKey));
        }

        /// <summary>
        /// Brings the server's open window (such as the licence manager) to the front.
        /// </summary>
        public static void BringWindowToTop()
        {
            TecClient.Call(s => s.BringWindowToTop());
        }
    }
}
