/*
 * Carries the reason an off-screen menu closed to handlers, fixed at construction.
 */
namespace Tobii.QuavaRia.WindowsControl.PresentationLogic
{
	public class OffScreenMenuCloseEventArgs : System.EventArgs
	{
		public OffScreenMenuCloseReason Value
		{
			get;
			private set;
		}

		public OffScreenMenuCloseEventArgs( OffScreenMenuCloseReason value )
		{
			Value = value;
		}
	}
}
