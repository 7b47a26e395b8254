// Stands in for the native tetio library: the error object its calls hand back.
namespace Tobii.EyeTracker.StandIn
{
    internal sealed class NativeError
    {
        public NativeError(uint code, string message)
        {
            Code = code;
            Message = message;
        }

        public uint Code { get; private set; }

        public string Message { get; private set; }
    }
}
