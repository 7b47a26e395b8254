/*
 * Holds the description of one discovered service as IDranemexInfo. It is either filled from a
 * native DranemexServiceEntry, or created empty through the parameterless constructor so that only
 * fields set afterwards, such as ServiceName for a removed service, carry data.
 */
namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using System;
    using Tobii.EyeTracking.Common;
    using DranemexComp;

    internal sealed class Dranemex2Info : IDranemexInfo {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dranemex2Info"/> class.
        /// </summary>
        internal Dranemex2Info() {
            // String fields start empty rather than null; Port stays 0 and IsAccessible stays
            // false.
            Name = String.Empty;
            Model = String.Empty;
            Pid = String.Empty;
            HostName = String.Empty;
            FirmwareVersion = String.Empty;
            ServiceName = String.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Dranemex2Info"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        internal Dranemex2Info(ref DranemexServiceEntry source) {
            HostName = source.hostname;
            Model = source.model;
            Name = source.name;
            Pid = source.pid;
            Port = source.port;
            ServiceName = source.servicename;
            FirmwareVersion = source.version;
            // The service counts as accessible only when the native status is RUNNING; any other
            // status gives false.
            IsAccessible = source.status == DranemexServiceEntryStatus.DranemexServiceEntryStatus_RUNNING;
        }

        public string Name { get; internal set; }
        public string Model { get; internal set; }
        public string Pid { get; internal set; }
        public string HostName { get; internal set; }
        public int Port { get; internal set; }
        public string FirmwareVersion { get; internal set; }
        public string ServiceName { get; internal set; }
        public bool IsAccessible { get; internal set; }
    }
}
