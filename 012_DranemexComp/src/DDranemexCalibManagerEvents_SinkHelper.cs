/*
 * Receives calibration-manager callbacks as a COM event sink and forwards each one to its matching
 * delegate field, doing nothing when that field is null. Each callback tests and invokes only its
 * own delegate, so a helper with a single delegate set reacts to one event and ignores the rest.
 * The fields are public so the code that creates the sink can set the delegates and the cookie
 * directly.
 */
using System.Runtime.InteropServices;
namespace DranemexComp
{
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class DDranemexCalibManagerEvents_SinkHelper : DDranemexCalibManagerEvents
	{
		/// <summary>
		/// Each delegate starts null, and each callback below checks its own field before invoking
		/// it, so an unset field silently drops that event.
		/// </summary>
		public DDranemexCalibManagerEvents_OnPointProcessedEventHandler m_OnPointProcessedDelegate;
		public DDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler m_OnCalibrationProcessEndedDelegate;
		public DDranemexCalibManagerEvents_OnCalibrationSetEventHandler m_OnCalibrationSetDelegate;
		public DDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler m_OnCalibPointsChangedDelegate;
		public DDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler m_OnRecalibPointsChangedDelegate;
		public DDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler m_OnRemovePointsChangedDelegate;
		
		public int m_dwCookie;
		
		/// <summary>
		/// PointId is passed to the delegate unchanged.
		/// </summary>
		public void OnPointProcessed(int PointId)
		{
			if(m_OnPointProcessedDelegate != null)
			{
				m_OnPointProcessedDelegate(PointId);
				return ;
			}
			else
				return ;
		}
		
		public void OnCalibrationProcessEnded(int Param)
		{
			if(m_OnCalibrationProcessEndedDelegate != null)
			{
				m_OnCalibrationProcessEndedDelegate(Param);
				return ;
			}
			else
				return ;
		}
		
		public void OnCalibrationSet()
		{
			if(m_OnCalibrationSetDelegate != null)
			{
				m_OnCalibrationSetDelegate();
				return ;
			}
			else
				return ;
		}
		
		public void OnCalibPointsChanged()
		{
			if(m_OnCalibPointsChangedDelegate != null)
			{
				m_OnCalibPointsChangedDelegate();
				return ;
			}
			else
				return ;
		}
		
		public void OnRecalibPointsChanged()
		{
			if(m_OnRecalibPointsChangedDelegate != null)
			{
				m_OnRecalibPointsChangedDelegate();
				return ;
			}
			else
				return ;
		}
		
		public void OnRemovePointsChanged()
		{
			if(m_OnRemovePointsChangedDelegate != null)
			{
				m_OnRemovePointsChangedDelegate();
				return ;
			}
			else
				return ;
		}
		
		/// <summary>
		/// Internal, so only code in this assembly creates sinks; every field starts at zero or
		/// null, so nothing is forwarded until a delegate is assigned.
		/// </summary>
		internal DDranemexCalibManagerEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnPointProcessedDelegate = null;
			m_OnCalibrationProcessEndedDelegate = null;
			m_OnCalibrationSetDelegate = null;
			m_OnCalibPointsChangedDelegate = null;
			m_OnRecalibPointsChangedDelegate = null;
			m_OnRemovePointsChangedDelegate = null;
		}
	}
}
