using System;
using System.Diagnostics;
using System.Text;

namespace ZalreRia.SharedComponents.Debug
{
    /// <summary>
    /// Passes WPF data-binding errors, which WPF writes only to trace listeners, on to a log
    /// method, one message per line written.
    /// </summary>
    public class BindingErrorTraceListener : TraceListener
    {
        private readonly Action<string, Exception> _trace;
        private readonly StringBuilder _message = new StringBuilder();

        private BindingErrorTraceListener(Action<string, Exception> trace)
        {
            _trace = trace;
        }

        public static void SetTrace(Action<string, Exception> trace)
        {
            PresentationTraceSources.Refresh();
            PresentationTraceSources.DataBindingSource.Listeners.Add(new BindingErrorTraceListener(trace));
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
        }

        public override void Write(string message)
        {
            _message.Append(message);
        }

        public override void WriteLine(string message)
        {
            _message.Append(message);
            _trace(_message.ToString(), null);
            _message.Clear();
        }
    }
}
