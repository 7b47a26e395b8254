using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The per-sample result of a calibration: Size entries, read one at a time with GetAt. The
	/// source does not name its interface id, so it is not imported.
	/// </summary>
	public interface IDranemexCalibAnalyzeDataArray
	{
		int Size
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		DranemexCalibAnalyzeData GetAt([In] int index);
	}
}
