using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The events of _IDranemexClientEvents as .NET events, implemented by the coclasses that source it and
	/// by its event provider.
	/// </summary>
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IDranemexClientEvents_Event
	{
	}
}
