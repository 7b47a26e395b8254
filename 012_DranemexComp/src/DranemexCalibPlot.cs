using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexCalibPlotClass with its default interface and events.
	/// </summary>
	[ComImport]
	[Guid("6785373F-85C6-4B77-94D4-B4681049A40F")]
	[CoClass(typeof(DranemexCalibPlotClass))]
	public interface DranemexCalibPlot : IDranemexCalibPlot, DDranemexCalibPlotEvents_Event
	{
	}
}
