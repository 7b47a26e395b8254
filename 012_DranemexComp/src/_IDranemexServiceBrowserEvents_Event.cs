using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The events of _IDranemexServiceBrowserEvents as .NET events, implemented by the coclasses that source it and
	/// by its event provider.
	/// </summary>
	[ComEventInterface(typeof(_IDranemexServiceBrowserEvents), typeof(_IDranemexServiceBrowserEvents_EventProvider))]
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IDranemexServiceBrowserEvents_Event
	{
		event _IDranemexServiceBrowserEvents_OnServiceAddedEventHandler OnServiceAdded;

		event _IDranemexServiceBrowserEvents_OnServiceUpdatedEventHandler OnServiceUpdated;

		event _IDranemexServiceBrowserEvents_OnServiceRemovedEventHandler OnServiceRemoved;
	}
}
