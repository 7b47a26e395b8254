using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexTimeUtilitiesClass with its default interface.
	/// </summary>
	[ComImport]
	[Guid("0FEF2CF9-2989-46F0-9578-422F97D3B7F1")]
	[CoClass(typeof(DranemexTimeUtilitiesClass))]
	public interface DranemexTimeUtilities : IDranemexTimeUtilities
	{
	}
}
