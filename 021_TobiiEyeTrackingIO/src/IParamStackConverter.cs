/*
 * Gives an interface and a delegate with the same signature, each taking an async result and the
 * parameter stack that goes with it.
 */
using System;

using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    internal interface IParamStackConverter
    {
        void SetResult(IAsyncResult result, ParamStackWrapper paramStack);
    }

    internal delegate void ParamStackConverter(IAsyncResult result, ParamStackWrapper paramStack);
}
