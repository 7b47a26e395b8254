/*
 * Picks and holds the SynchronizationContext used to raise events. It is either the caller's
 * current context, a newly started FallbackSynchronizationContext, or one passed in directly. Stop
 * and Dispose act only on a fallback context, the only kind this class creates itself.
 */
using System;
using System.Threading;

namespace Tobii.EyeTracking.IO
{
    internal class SynchronizationContextManager : IDisposable
    {
        private readonly SynchronizationContext _synchronizationContext;

        public SynchronizationContextManager(EventThreadingOptions threadingOptions)
        {
            switch (threadingOptions)
            {
                case EventThreadingOptions.CallingThread:
                    // Captured once here; GetCurrentContext later returns this same context even
                    // when called from another thread.
                    _synchronizationContext = SynchronizationContext.Current;
                    if( _synchronizationContext == null)
                        throw new InvalidOperationException("The current thread does not have an attached SynchronizationContext instance. Make this call on thread with an attached synchronization context or use the EventThreadingOptions.BackgroundThread option.");
                    break;
                case EventThreadingOptions.BackgroundThread:
                    var fallbackSynchronizationContext = new FallbackSynchronizationContext();
                    fallbackSynchronizationContext.Start();
                    _synchronizationContext = fallbackSynchronizationContext;
                    break;
                default:
                    // Any enum value other than the two handled ones is rejected, including an
                    // undefined integer cast to the enum.
                    throw new ArgumentOutOfRangeException(@"threadingOptions");
            }
        }

        public void Stop()
        {
            var fallback = _synchronizationContext as FallbackSynchronizationContext;

            if(fallback != null)
            {
                fallback.Stop();
            }
        }

        /// <summary>
        /// A context passed in here is never stopped or disposed by this class.
        /// </summary>
        public SynchronizationContextManager(SynchronizationContext context)
        {
            ThrowIf.ArgumentIsNull(context, "context");
            _synchronizationContext = context;
        }

        public SynchronizationContext GetCurrentContext()
        {
            return _synchronizationContext;
        }

        public void Dispose()
        {
            var fallback = _synchronizationContext as FallbackSynchronizationContext;

            if(fallback != null)
            {
                fallback.Dispose();
            }
        }
    }
}
