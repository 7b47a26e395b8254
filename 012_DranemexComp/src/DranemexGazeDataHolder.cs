using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexGazeDataHolderClass with its default interface.
	/// </summary>
	[ComImport]
	[Guid("505918D0-DBE5-48B7-8A59-9EAF717E1CB5")]
	[CoClass(typeof(DranemexGazeDataHolderClass))]
	public interface DranemexGazeDataHolder : IDranemexGazeDataHolder
	{
	}
}
