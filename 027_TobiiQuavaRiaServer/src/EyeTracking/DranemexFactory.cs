using System;
using Tobii.EyeTracking;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Extension.Dranemex2;
using Tobii.EyeTracking.Extension.Dranemex3;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    /// <summary>
    /// Builds the DRANEMEX client, browser and firmware upgrader of the extension named in
    /// ExtensionName: "Dranemex2" for the trackers served through the DranemexComp COM server,
    /// "Dranemex3" (and "Gaze", the newer trackers) for those served through Tobii.EyeTracking.IO.
    /// </summary>
    public static class DranemexFactory
    {
        private const string Dranemex2Extension = "Dranemex2";
        private const string Dranemex3Extension = "Dranemex3";
        private const string GazeExtension = "Gaze";

        /// <summary>
        /// The extension the next Create call builds for.
        /// </summary>
        public static string ExtensionName { get; set; }

        public static IDranemexClient CreateClient()
        {
            return new DranemexClient(CreateProxy());
        }

        /// <summary>
        /// A browser over every extension, so that all reachable eye trackers are listed.
        /// </summary>
        public static IDranemexBrowser CreateBrowser()
        {
            return new DranemexBrowser(new IDranemexBrowser[] { new Dranemex3Browser(), new Dranemex2Browser() });
        }

        public static IDranemexFirmwareUpgrader CreateFirmwareUpgrader()
        {
            if (IsDranemex2)
            {
                return new Dranemex2FirmwareUpgrader();
            }

            return new Dranemex3FirmwareUpgrader();
        }

        private static IDranemexProxy CreateProxy()
        {
            if (IsDranemex2)
            {
                return new Dranemex2Proxy();
            }

            return new Dranemex3Proxy();
        }

        private static bool IsDranemex2
        {
            get
            {
                string name = ExtensionName;
                if (string.Equals(name, Dranemex2Extension, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (string.IsNullOrEmpty(name)
                    || string.Equals(name, Dranemex3Extension, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(name, GazeExtension, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                throw new NotSupportedException(string.Format("Unknown DRANEMEX extension \"{0}\".", name));
            }
        }
    }
}
