/*
 * Read-only description of a service: names, model, host and port, firmware version and
 * accessibility.
 */
namespace Tobii.EyeTracking.Common
{
	public interface IDranemexInfo
	{
		string Name { get; }
		string Model { get; }
		string Pid { get; }
		string HostName { get; }
		int Port { get; }
		string FirmwareVersion { get; }
		string ServiceName { get; }
		bool IsAccessible { get; }
	}
}
