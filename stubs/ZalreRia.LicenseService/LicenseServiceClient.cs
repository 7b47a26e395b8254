// Stands in for the client of the maker's licence server, which cannot be had here.
// It holds no licences and issues none: every licence request and every activation is refused,
// with the reason, so the product runs unlicensed as its code handles it.
using System;

namespace ZalreRia.LicenseService
{
    public class LicenseServiceClient
    {
        /// <summary>
        /// Asks for the licence of a product on a device. Always refused.
        /// </summary>
        public bool TryGetLicense(string productName, string deviceSerialNumber, out string refusalReason)
        {
            refusalReason = String.Format("No licence for {0} on device '{1}': the licence server is not available.",
                productName, deviceSerialNumber ?? String.Empty);
            return false;
        }

        /// <summary>
        /// Asks the server to activate a product with a key. Always refused.
        /// </summary>
        public bool TryActivate(string productName, string activationKey, out string refusalReason)
        {
            refusalReason = String.IsNullOrWhiteSpace(activationKey)
                ? "No activation key was given."
                : String.Format("The activation of {0} was refused: the licence server is not available.", productName);
            return false;
        }
    }
}
