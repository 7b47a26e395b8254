using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexPointDArrayClass with its default interface.
	/// </summary>
	[ComImport]
	[Guid("5614D94C-BA83-4EB1-A4DE-1B5CDC2BCEA5")]
	[CoClass(typeof(DranemexPointDArrayClass))]
	public interface DranemexPointDArray : IDranemexPointDArray
	{
	}
}
