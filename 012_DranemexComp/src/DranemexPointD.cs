/*
 * Two doubles laid out in order, 16 bytes in total, for native calls.
 */
using System.Runtime.InteropServices;

namespace DranemexComp
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct DranemexPointD
	{
		public double x;
		public double y;
	}
}
