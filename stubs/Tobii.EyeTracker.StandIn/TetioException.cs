// Stands in for the native tetio library: an error it reports, with the library's and the
// tracker protocol's error codes.
using System;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class TetioException : Exception
    {
        public const uint InvalidArguments = 2;
        public const uint OutOfRange = 4;
        public const uint NotInitialized = 5;
        public const uint NotSupported = 6;
        public const uint InvalidPayloadItemType = 7;
        public const uint TransportError = 8;
        public const uint InvalidFactoryInfo = 20;
        public const uint UpgradePackageValidation = 43;

        public const uint ProtocolUnknownOperation = 0x20000500;
        public const uint ProtocolOperationFailed = 0x20000502;
        public const uint ProtocolInvalidPayload = 0x20000503;
        public const uint ProtocolUnauthorized = 0x20000505;
        public const uint ProtocolStateError = 0x20000508;

        public TetioException(uint code, string message) : base(message)
        {
            Code = code;
        }

        public uint Code { get; private set; }
    }
}
