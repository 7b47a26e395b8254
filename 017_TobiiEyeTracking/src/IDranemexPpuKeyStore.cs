/*
 * Maps integer realm ids to key strings, with a second lookup by DranemexPpuInfo.
 */
namespace Tobii.EyeTracking
{
	public interface IDranemexPpuKeyStore
	{
		void AddKey( int realmId, string key );
		void RemoveKey( int realmId );
		string GetKey( int realmId );
		string GetKey( DranemexPpuInfo ppuInfo );
	}
}
