namespace DranemexComp
{
	/// <summary>
	/// The member value is an index, not the point count. For example, DranemexNumCalibPoints_9 equals
	/// 3.
	/// </summary>
	public enum DranemexNumCalibPoints
	{
		DranemexNumCalibPoints_2 = 1,
		DranemexNumCalibPoints_5 = 2,
		DranemexNumCalibPoints_9 = 3
	}
}
