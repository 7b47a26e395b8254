using System;

namespace ZalreRia.SharedComponents.WordPrediction
{
    /// <summary>
    /// Marks, on this thread, that text is being written by word prediction itself; scopes nest.
    /// </summary>
    public sealed class CorrectionScope : IDisposable
    {
        [ThreadStatic]
        private static int _depth;

        private bool _disposed;

        public CorrectionScope()
        {
            _depth++;
        }

        public static bool InTheCorrectionScope
        {
            get { return _depth > 0; }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                _depth--;
            }
        }
    }
}
