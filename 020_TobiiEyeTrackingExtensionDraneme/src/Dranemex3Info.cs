/*
 * Builds the IDranemexInfo record that Dranemex3Browser raises for each device event, copying the
 * SDK fields and fixing Port at 0 and ServiceName empty.
 */
namespace Tobii.EyeTracking.Extension.Dranemex3
{
    using System;
    using Tobii.EyeTracking.Common;
    using Tobii.EyeTracking.IO;

    /// <summary>
    /// Describes one device in IDranemexInfo form. The parameterless constructor leaves every string
    /// empty rather than null.
    /// </summary>
    internal sealed class Dranemex3Info : IDranemexInfo
    {
        #region Constructor

        internal Dranemex3Info()
        {
            Name = string.Empty;
            Model = string.Empty;
            Pid = string.Empty;
            HostName = string.Empty;
            FirmwareVersion = string.Empty;
            ServiceName = string.Empty;
        }

        internal Dranemex3Info(EyeTrackerInfo info)
        {
            // Example: ProductId "ABC" gives HostName "ABC.local."; a null ProductId gives just
            // ".local.".
            HostName = info.ProductId + ".local.";
            Model = info.Model;
            Name = info.GivenName;
            Pid = info.ProductId;
            Port = 0;
            ServiceName = string.Empty;
            FirmwareVersion = info.Version;
            // Case-insensitive, so "OK" and "ok" both count as accessible; a null Status sorts
            // before "ok" and gives false.
            IsAccessible = string.Compare("ok", info.Status, StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion Constructor

        #region IDranemexInfo Implementation

        #region Properties

        /// <summary>
        /// Name alone has a public setter; the rest can only be set inside this assembly.
        /// </summary>
        public string Name { get; set; }

        public string Model { get; internal set; }

        public string Pid { get; internal set; }

        public string HostName { get; internal set; }

        public int Port { get; internal set; }

        public string FirmwareVersion { get; internal set; }

        public string ServiceName { get; internal set; }

        public bool IsAccessible { get; internal set; }

        #endregion Properties

        #endregion IDranemexInfo Implementation
    }
}
