/*
 * Lists three calibration point sizes, numbered from 1, so a zero value matches none.
 */
namespace DranemexComp
{
	public enum DranemexCalibPointSize
	{
		DranemexCalibPointSize_Large = 1,
		DranemexCalibPointSize_Medium = 2,
		DranemexCalibPointSize_Small = 3
	}
}
