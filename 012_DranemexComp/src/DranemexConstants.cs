/*
 * Holds the default server port, 4455, which must be cast to int for the Connect methods.
 */
namespace DranemexComp
{
	public enum DranemexConstants
	{
		DranemexConstants_DefaultServerPort = 4455
	}
}
