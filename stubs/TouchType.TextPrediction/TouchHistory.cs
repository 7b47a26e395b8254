// Stands in for TouchType.TextPrediction.TouchHistory of the SwiftKey SDK.
using System;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// The letters typed so far of the current word.
    /// </summary>
    public sealed class TouchHistory : IDisposable
    {
        public TouchHistory(string text)
        {
            Text = text ?? string.Empty;
        }

        internal string Text { get; private set; }

        public void Dispose()
        {
        }
    }
}
