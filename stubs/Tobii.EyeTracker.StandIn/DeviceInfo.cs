// Stands in for the native tetio library: the description of an eye tracker that a browser
// finds, as key/value pairs.
using System.Collections.Generic;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class DeviceInfo
    {
        public DeviceInfo(StandInTracker tracker)
        {
            Properties = new SortedDictionary<string, string>
            {
                { "product-id", tracker.ProductId },
                { "given-name", tracker.GivenName },
                { "model", tracker.Model },
                { "generation", tracker.Generation },
                { "firmware-version", tracker.FirmwareVersion },
                { "status", "ok" }
            };
            Factory = new FactoryInfo(tracker.Address, (uint)tracker.Port, 0);
        }

        public IDictionary<string, string> Properties { get; private set; }

        public FactoryInfo Factory { get; private set; }
    }
}
