/*
 * Wraps a COM point collection created by CLSID, and the runtime forwards each member to native
 * code. It is the DranemexPointDArray type the calibration manager returns and accepts. Points go
 * in with Add or, from another array, AddArray. They are read back by index with GetAt and removed
 * by value or all together with Clear.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DranemexComp
{
	[ComImport]
	[Guid("6493526B-C38D-49C9-B98D-31821BC5E580")]
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class DranemexPointDArrayClass : IDranemexPointDArray, DranemexPointDArray
	{
		/// <summary>
		/// Points are passed by value as DranemexPointD structs.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Add([In] DranemexPointD point);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Remove([In] DranemexPointD point);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Clear();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern DranemexPointD GetAt([In] int index);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void AddArray([MarshalAs(UnmanagedType.Interface)][In] DranemexPointDArray pArray);
	}
}
