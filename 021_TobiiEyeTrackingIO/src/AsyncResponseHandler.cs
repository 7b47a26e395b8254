/*
 * Bridges the completion of a native asynchronous operation to a managed IAsyncResultNotifier.
 * DefaultHandler is the static entry point. It gets this handler back as userData and calls
 * HandleResponse. On success, HandleResponse fills in the result through an IParamStackConverter
 * and signals completion. On failure, it signals completion with an EyeTrackerException built from
 * the native error code. A handler built with a subscription channel also registers its
 * subscription callback with the ISubscriptionManager just before a successful completion is
 * signaled. EmptyParamStackConverter is the fallback converter for operations that return no data.
 */
using System;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// Wrapper around the notification of async operations in the C API.
    /// This decouples the actual asynchronous "task" being started and the
    /// task that is executed when the operation is actually complete.
    /// </summary>
    internal class AsyncResponseHandler
    {
        private readonly int _subscriptionChannel;
        private readonly Glue.MessagePasserWrapper.CallbackHandler _subscriptionHandler;
        private readonly ISubscriptionManager _subscriptionManager;

        /// <summary>
        /// Not readonly because ResponseConverter fills it lazily. It stays null after the
        /// single-argument and subscription constructors until first read.
        /// </summary>
        private IParamStackConverter _responseConverter;

        public AsyncResponseHandler(IAsyncResultNotifier asyncResult)
        {
            if (asyncResult == null)
                throw new ArgumentNullException("asyncResult");
            AsyncResult = asyncResult;
        }

        public AsyncResponseHandler(IAsyncResultNotifier asyncResult,
                                    ParamStackConverter converter)
            : this(asyncResult, new Converter(converter))
        {
        }

        public AsyncResponseHandler(IAsyncResultNotifier asyncResult,
                                    IParamStackConverter converter)
            : this(asyncResult)
        {
            if (converter == null)
                throw new ArgumentNullException("converter");

            _responseConverter = converter;
        }

        public AsyncResponseHandler(IAsyncResultNotifier asyncResult, 
                                    int subscriptionChannel, 
                                    Glue.MessagePasserWrapper.CallbackHandler subscriptionHandler, 
                                    ISubscriptionManager subscriptionManager)
            : this(asyncResult)
        {
            if (subscriptionHandler == null)
                throw new ArgumentNullException("subscriptionHandler");
            if (subscriptionManager == null)
                throw new ArgumentNullException("subscriptionManager");
            
            // In the other constructors the channel stays 0 and the handler stays null, so
            // HandleResponse never subscribes for them.
            _subscriptionChannel = subscriptionChannel;
            _subscriptionManager = subscriptionManager;
            _subscriptionHandler = subscriptionHandler;
        }

        public IAsyncResultNotifier AsyncResult { get; private set; }

        public IParamStackConverter ResponseConverter
        {
            get
            {
                if (_responseConverter == null)
                    _responseConverter = new EmptyParamStackConverter();
                return _responseConverter;
            }
        }


        public void HandleResponse(uint errorCode, Glue.ParamStackWrapper param)
        {
            // Zero means success. Any other value skips the converter entirely.
            if (errorCode == 0)
            {
                if (_subscriptionHandler != null)
                    _subscriptionManager.Subscribe(_subscriptionChannel, _subscriptionHandler);
                
                ResponseConverter.SetResult(AsyncResult, param);
                AsyncResult.SignalCompleted();
            }
            else
            {
                var error = new EyeTrackerException((int)errorCode);
                AsyncResult.SignalCompleted(error);
            }
        }

        public static void DefaultHandler(int opcode, uint errorCode, Glue.ParamStackWrapper param, object userData)
        {
            // userData must be the AsyncResponseHandler given when the operation started; any
            // other object makes this cast throw InvalidCastException.
            var self = (AsyncResponseHandler)userData;
            self.HandleResponse(errorCode, param);
        }
    }


    internal class EmptyParamStackConverter : IParamStackConverter
    {
        public void SetResult(IAsyncResult result, Glue.ParamStackWrapper paramStack)
        {
            // nothing to do
        }
    }

}
