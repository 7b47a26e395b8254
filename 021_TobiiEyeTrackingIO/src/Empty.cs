namespace Tobii.EyeTracking.IO
{
	/// <summary>
	/// Result type of the requests whose response carries no data.
	/// </summary>
	internal class Empty
	{
	}
}
