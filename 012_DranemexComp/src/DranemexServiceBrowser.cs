using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexServiceBrowserClass with its default interface and events.
	/// </summary>
	[ComImport]
	[Guid("0F758D0E-249C-44AE-83C0-13E7F1AB0E96")]
	[CoClass(typeof(DranemexServiceBrowserClass))]
	public interface DranemexServiceBrowser : IDranemexServiceBrowser, _IDranemexServiceBrowserEvents_Event
	{
	}
}
