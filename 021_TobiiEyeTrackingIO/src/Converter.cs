/*
 * Adapts a ParamStackConverter to the IParamStackConverter interface so AsyncResponseHandler can
 * treat both kinds of converter alike; SetResult forwards both arguments to its Invoke.
 */
using System;

namespace Tobii.EyeTracking.IO
{
    internal class Converter : IParamStackConverter
    {
        private readonly ParamStackConverter _converter;

        public Converter(ParamStackConverter converter)
        {
            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }
            _converter = converter;
        }

        public void SetResult(IAsyncResult result, Glue.ParamStackWrapper paramStack)
        {
            _converter.Invoke(result, paramStack);
        }
    }
}
