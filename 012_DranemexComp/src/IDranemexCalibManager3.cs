using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Further interface of its coclass; no caller reaches the coclass through it, and the source
	/// does not name its interface id, so it is declared without members and not imported.
	/// </summary>
	public interface IDranemexCalibManager3
	{
	}
}
