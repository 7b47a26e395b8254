/*
 * Lists two delivery modes valued 2 and 4; a zeroed value matches neither.
 */
namespace DranemexComp
{
	public enum DranemexGazeDataDelivery
	{
		DranemexGazeDataDelivery_RealTime = 2,
		DranemexGazeDataDelivery_Post = 4
	}
}
