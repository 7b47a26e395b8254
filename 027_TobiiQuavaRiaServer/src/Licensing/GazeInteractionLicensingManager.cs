using ZalreRia.LicenseService;
using ZalreRia.SharedComponents.Licensing;

namespace Tobii.QuavaRia.Server.Licensing
{
    /// <summary>
    /// Asks the licence server whether gaze interaction may run on the connected eye tracker, and
    /// hands it the activation keys the user enters.
    /// </summary>
    public sealed class GazeInteractionLicensingManager : ILicensingManager
    {
        internal const string ProductName = "Tobii Gaze Interaction";

        private LicenseServiceClient _licenseService = new LicenseServiceClient();

        public bool IsLicensed(string deviceSerialNumber, out string reason)
        {
            return _licenseService.TryGetLicense(ProductName, deviceSerialNumber, out reason);
        }

        public bool Activate(string activationKey, out string reason)
        {
            return _licenseService.TryActivate(ProductName, activationKey, out reason);
        }

        public void Dispose()
        {
            _licenseService = null;
        }
    }
}
