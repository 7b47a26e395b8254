/*
 * Forwards the COM OnStopped callback, with its Status value unchanged, to m_OnStoppedDelegate
 * when one is set, and otherwise ignores it; m_dwCookie holds the Advise cookie used to unadvise.
 */
using System.Runtime.InteropServices;
namespace DranemexComp
{
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IDranemexTrackStatusEvents_SinkHelper : _IDranemexTrackStatusEvents
	{
		public DranemexComp._IDranemexTrackStatusEvents_OnStoppedEventHandler m_OnStoppedDelegate;
		
		public int m_dwCookie;
		
		public void OnStopped(int Status)
		{
			if(m_OnStoppedDelegate != null)
			{
				m_OnStoppedDelegate(Status);
				return ;
			}
			else
				return ;
		}
		
		internal _IDranemexTrackStatusEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnStoppedDelegate = null;
		}
	}
}
