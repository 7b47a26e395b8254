using System;

namespace ZalreRia.SharedComponents.Licensing
{
    /// <summary>
    /// Answers whether a product may run on a device and takes activation keys.
    /// </summary>
    public interface ILicensingManager : IDisposable
    {
        /// <summary>
        /// Returns true when the product holds a licence for the device; otherwise gives the reason.
        /// </summary>
        bool IsLicensed(string deviceSerialNumber, out string reason);

        /// <summary>
        /// Activates the product with a key; returns false with the reason when it is refused.
        /// </summary>
        bool Activate(string activationKey, out string reason);
    }
}
