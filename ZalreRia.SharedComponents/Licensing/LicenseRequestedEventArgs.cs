using System;

namespace ZalreRia.SharedComponents.Licensing
{
    /// <summary>
    /// Tells whether a licence must be asked of the user (true) or the product is licensed (false).
    /// </summary>
    public class LicenseRequestedEventArgs : EventArgs
    {
        public LicenseRequestedEventArgs(bool requestLicense, string reason)
        {
            RequestLicense = requestLicense;
            Reason = reason;
        }

        public bool RequestLicense { get; private set; }

        public string Reason { get; private set; }
    }
}
