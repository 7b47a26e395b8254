/*
 * Wraps a COM object that stores one DranemexGazeData: SetGazeData puts a sample in, and
 * GetGazeData returns a copy of it as a struct.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DranemexComp
{
	[ComImport]
	[Guid("989C93F0-EBC5-43B4-9EA0-62A62D4B3DDF")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	public class DranemexGazeDataHolderClass : IDranemexGazeDataHolder, DranemexGazeDataHolder
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1)]
		public virtual extern void SetGazeData([In] ref DranemexGazeData pGazeData);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern DranemexGazeData GetGazeData();
	}
}
