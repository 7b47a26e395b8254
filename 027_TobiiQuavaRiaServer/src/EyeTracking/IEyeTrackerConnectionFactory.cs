/*
 * Builds an eye tracker connection from platform info, a settings provider and an error reporting
 * service.
 */
namespace Tobii.QuavaRia.Server.EyeTracking
{
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.Common.Platform;

    public interface IEyeTrackerConnectionFactory
    {
        IEyeTrackerConnection CreateConnection(PlatformInfo info, IProvideSettings settings, IErrorReportingService reportError);
    }
}
