using System;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// The dispose pattern: Dispose() runs Dispose(true) once; the finalizer runs Dispose(false).
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        ~DisposableBase()
        {
            Dispose(false);
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManaged)
        {
        }
    }
}
