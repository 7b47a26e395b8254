/*
 * Lists five point speeds from Fast (1) to Slow (5), so a zero value matches none.
 */
namespace DranemexComp
{
	public enum DranemexCalibPointSpeed
	{
		DranemexCalibPointSpeed_Fast = 1,
		DranemexCalibPointSpeed_MediumFast = 2,
		DranemexCalibPointSpeed_Medium = 3,
		DranemexCalibPointSpeed_MediumSlow = 4,
		DranemexCalibPointSpeed_Slow = 5
	}
}
