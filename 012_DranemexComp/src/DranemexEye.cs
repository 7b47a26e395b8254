/*
 * Selects which eye RemoveCalibrationPoints acts on. Both's value of 3 equals Left | Right
 * bitwise.
 */
namespace DranemexComp
{
	public enum DranemexEye
	{
		DranemexEye_Left = 1,
		DranemexEye_Right = 2,
		DranemexEye_Both = 3
	}
}
