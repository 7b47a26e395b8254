/*
 * Carries to ErrorOccurred subscribers the failing HRESULT of an IAppVisibility call, widened to
 * long.
 */
using System;

namespace Tobii.GazeSelection.Common.Win8
{
    public class MetroHelperErrorOccurredEventArgs : EventArgs
    {
        public MetroHelperErrorOccurredEventArgs(long hresult)
        {
            Hresult = hresult;
        }

        public long Hresult { get; private set; }
    }
}
