using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// A window that shows the messages of an error reporting service as they are logged, from
    /// the moment it is opened until it is closed.
    /// </summary>
    public static class LogForm
    {
        public static void ShowLog(string title, IErrorReportingService errorReportingService)
        {
            var form = new Form { Text = title, Size = new Size(900, 500), ShowInTaskbar = true };
            var box = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Dock = DockStyle.Fill,
                Font = new Font(FontFamily.GenericMonospace, 9)
            };
            form.Controls.Add(box);
            errorReportingService.AddLogger(new TextBoxLog(box));
            form.Show();
        }

        /// <summary>
        /// Appends each message to the text box on its own thread; does nothing once it is gone.
        /// </summary>
        private sealed class TextBoxLog : ILog
        {
            private readonly TextBox _box;

            public TextBoxLog(TextBox box)
            {
                _box = box;
            }

            public void Debug(object message, Exception e) { Append("DEBUG", message, e); }
            public void Info(object message, Exception e) { Append("INFO", message, e); }
            public void Warn(object message, Exception e) { Append("WARN", message, e); }
            public void Error(object message, Exception e) { Append("ERROR", message, e); }
            public void Fatal(object message, Exception e) { Append("FATAL", message, e); }

            private void Append(string level, object message, Exception e)
            {
                if (_box.IsDisposed || !_box.IsHandleCreated)
                    return;

                string line = string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} {1} {2}{3}{4}",
                    DateTime.Now, level, message, e == null ? string.Empty : " - " + e, Environment.NewLine);
                if (_box.InvokeRequired)
                    _box.BeginInvoke(new Action(() => _box.AppendText(line)));
                else
                    _box.AppendText(line);
            }
        }
    }
}
