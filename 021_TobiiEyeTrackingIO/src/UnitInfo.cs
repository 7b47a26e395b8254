/*
 * Plain record of a unit's serial number, model, generation and firmware version, all strings,
 * filled either by the four-argument constructor or by setting the properties.
 */
namespace Tobii.EyeTracking.IO
{
	public class UnitInfo
	{
		public string SerialNumber
		{
			get;
			set;
		}

		public string Model
		{
			get;
			set;
		}

		public string Generation
		{
			get;
			set;
		}

		public string FirmwareVersion
		{
			get;
			set;
		}

		public UnitInfo()
		{
		}

		public UnitInfo(string serialNumber, string model, string generation, string firmwareVersion)
		{
			SerialNumber = serialNumber;
			Model = model;
			Generation = generation;
			FirmwareVersion = firmwareVersion;
		}
	}
}
