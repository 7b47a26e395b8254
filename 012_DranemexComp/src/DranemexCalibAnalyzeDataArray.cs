using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexCalibAnalyzeDataArrayClass with its default interface.
	/// </summary>
	[CoClass(typeof(DranemexCalibAnalyzeDataArrayClass))]
	public interface DranemexCalibAnalyzeDataArray : IDranemexCalibAnalyzeDataArray
	{
	}
}
