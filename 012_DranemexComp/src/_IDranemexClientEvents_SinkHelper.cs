/*
 * Receives the eight _IDranemexClientEvents callbacks and relays each one to its matching public
 * delegate field, doing nothing when that field is null. The constructor clears every field, so a
 * new helper ignores all events until a caller assigns a delegate; each assigned delegate fires
 * independently of the others.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DranemexComp
{
	/// <summary>
	/// With ClassInterfaceType.None no class interface is generated, so COM reaches this object
	/// only through _IDranemexClientEvents. FHidden keeps it out of type library browsers.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IDranemexClientEvents_SinkHelper : _IDranemexClientEvents
	{
		/// <summary>
		/// The four gaze-data handlers take DranemexGazeData by ref, so changes a handler makes to
		/// the struct are written back to the variable the callback received.
		/// </summary>
		public _IDranemexClientEvents_OnGazeDataEventHandler m_OnGazeDataDelegate;
		public _IDranemexClientEvents_OnCalibrationGazeDataEventHandler m_OnCalibrationGazeDataDelegate;
		public _IDranemexClientEvents_OnPostGazeDataEventHandler m_OnPostGazeDataDelegate;
		public _IDranemexClientEvents_OnPostCalibrationGazeDataEventHandler m_OnPostCalibrationGazeDataDelegate;
		public _IDranemexClientEvents_OnTrackingStartedEventHandler m_OnTrackingStartedDelegate;
		public _IDranemexClientEvents_OnTrackingStoppedEventHandler m_OnTrackingStoppedDelegate;
		public _IDranemexClientEvents_OnAddCalibrationPointStartedEventHandler m_OnAddCalibrationPointStartedDelegate;
		public _IDranemexClientEvents_OnAddCalibrationPointEndedEventHandler m_OnAddCalibrationPointEndedDelegate;

		/// <summary>
		/// Stays 0 until a caller stores a connection cookie here; nothing in this class reads it.
		/// </summary>
		public int m_dwCookie;
		/// <summary>
		/// Forwards state by ref instead of copying it, so the delegate and the caller share one
		/// value.
		/// </summary>
		public void OnGazeData(ref DranemexGazeData state)
		{
			if (m_OnGazeDataDelegate != null)
				m_OnGazeDataDelegate(ref state);
		}
		public void OnCalibrationGazeData(ref DranemexGazeData state)
		{
			if (m_OnCalibrationGazeDataDelegate != null)
				m_OnCalibrationGazeDataDelegate(ref state);
		}
		public void OnPostGazeData(ref DranemexGazeData state)
		{
			if (m_OnPostGazeDataDelegate != null)
				m_OnPostGazeDataDelegate(ref state);
		}
		public void OnPostCalibrationGazeData(ref DranemexGazeData state)
		{
			if (m_OnPostCalibrationGazeDataDelegate != null)
				m_OnPostCalibrationGazeDataDelegate(ref state);
		}
		public void OnTrackingStarted()
		{
			// The null check lets a helper that was set up for other events take this callback
			// without throwing.
			if (m_OnTrackingStartedDelegate != null)
				m_OnTrackingStartedDelegate();
		}
		public void OnTrackingStopped(int st)
		{
			if (m_OnTrackingStoppedDelegate != null)
				m_OnTrackingStoppedDelegate(st);
		}
		public void OnAddCalibrationPointStarted()
		{
			if (m_OnAddCalibrationPointStartedDelegate != null)
				m_OnAddCalibrationPointStartedDelegate();
		}
		public void OnAddCalibrationPointEnded(int st)
		{
			if (m_OnAddCalibrationPointEndedDelegate != null)
				m_OnAddCalibrationPointEndedDelegate(st);
		}
		/// <summary>
		/// Being internal, helpers can only be created from within this assembly.
		/// </summary>
		internal _IDranemexClientEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnGazeDataDelegate = null;
			m_OnCalibrationGazeDataDelegate = null;
			m_OnPostGazeDataDelegate = null;
			m_OnPostCalibrationGazeDataDelegate = null;
			m_OnTrackingStartedDelegate = null;
			m_OnTrackingStoppedDelegate = null;
			m_OnAddCalibrationPointStartedDelegate = null;
			m_OnAddCalibrationPointEndedDelegate = null;
		}

	}
}
