using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The calibration plane, given by three of its corners in millimetres.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct CalibPlane
	{
		public Dranemex3DVectorDouble lower_left;
		public Dranemex3DVectorDouble upper_left;
		public Dranemex3DVectorDouble upper_right;
	}
}
