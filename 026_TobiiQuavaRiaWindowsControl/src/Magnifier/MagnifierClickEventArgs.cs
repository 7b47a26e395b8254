/*
 * Event data carrying the point where a magnifier click happened; the point is fixed at
 * construction.
 */
using System;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.WindowsControl.Magnifier
{
	public sealed class MagnifierClickEventArgs : EventArgs
	{
		public System.Windows.Point Position { get; private set; }

		public MagnifierClickEventArgs(System.Windows.Point position)
		{
			Position = position;
		}
	}
}
