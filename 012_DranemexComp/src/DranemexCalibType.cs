/*
 * Chooses full calibration (1) or recalibration (2) for BeginCalibrationProcess and
 * StartCalibration.
 */
namespace DranemexComp
{
	public enum DranemexCalibType
	{
		DranemexCalibType_Calib = 1,
		DranemexCalibType_Recalib = 2
	}
}
