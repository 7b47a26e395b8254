// Stands in for TouchType.TextPrediction.Sequence of the SwiftKey SDK.
using System;
using System.Collections.Generic;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// The terms of a text, oldest first.
    /// </summary>
    public sealed class Sequence : IDisposable
    {
        internal Sequence(IList<string> terms)
        {
            Terms = terms;
        }

        internal IList<string> Terms { get; private set; }

        public void Dispose()
        {
        }
    }
}
