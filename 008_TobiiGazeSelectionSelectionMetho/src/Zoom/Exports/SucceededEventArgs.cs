/*
 * Carries a success payload of any type from a workflow's Succeeded event to its next state.
 */
using System;
using Tobii.GazeSelection.Common.Selection;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Exports
{
	public class SucceededEventArgs : EventArgs
	{
		public SucceededEventArgs(object data)
		{
			Data = data;
		}

		public object Data { get; private set; }
	}
}
