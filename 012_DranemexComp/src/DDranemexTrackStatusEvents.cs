using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Outgoing dispatch interface of the coclass; its interface id is the one the event
	/// provider looks up. The dispatch ids follow the order of the sink helper's methods.
	/// </summary>
	[ComImport]
	[Guid("4531D9CB-6C56-4975-AB89-0CAEB539C275")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	public interface DDranemexTrackStatusEvents
	{
		[DispId(1)]
		void OnStopped(int st);
	}
}
