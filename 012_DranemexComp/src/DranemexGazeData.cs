/*
 * Holds one gaze sample: a timestamp split across two ints, then matching blocks for the left and
 * right eye, each with gaze and camera positions, pupil diameter, distance and a validity int.
 */
using System.Runtime.InteropServices;

namespace DranemexComp
{
	[Guid("7894D2E9-0ACA-499B-B5F8-A1995666A972")]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DranemexGazeData
	{
		public int timestamp_sec;
		public int timestamp_microsec;
		public float x_gazepos_lefteye;
		public float y_gazepos_lefteye;
		public float x_camerapos_lefteye;
		public float y_camerapos_lefteye;
		public float diameter_pupil_lefteye;
		public float distance_lefteye;
		public int validity_lefteye;
		public float x_gazepos_righteye;
		public float y_gazepos_righteye;
		public float x_camerapos_righteye;
		public float y_camerapos_righteye;
		public float diameter_pupil_righteye;
		public float distance_righteye;
		public int validity_righteye;
	}
}
