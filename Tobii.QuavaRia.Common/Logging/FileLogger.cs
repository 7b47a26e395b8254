using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Tobii.QuavaRia.Common.Logging
{
    /// <summary>
    /// Logger that appends to a log file per day in a folder; the first line a run writes names
    /// the assembly and runtime version that logs.
    /// </summary>
    public sealed class FileLogger : ILog
    {
        private readonly string _folder;
        private readonly object _lock = new object();

        public FileLogger(string assemblyName, string runtimeVersion, string folder)
        {
            if (string.IsNullOrEmpty(folder))
                throw new ArgumentNullException("folder");

            _folder = folder;
            Directory.CreateDirectory(_folder);
            Write("INFO", string.Format(CultureInfo.InvariantCulture, "Logging started by {0} (runtime {1}).", assemblyName, runtimeVersion), null);
        }

        /// <summary>
        /// The file written today.
        /// </summary>
        public string CurrentFile
        {
            get { return Path.Combine(_folder, DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".log"); }
        }

        public void Debug(object message, Exception e) { Write("DEBUG", message, e); }
        public void Info(object message, Exception e) { Write("INFO", message, e); }
        public void Warn(object message, Exception e) { Write("WARN", message, e); }
        public void Error(object message, Exception e) { Write("ERROR", message, e); }
        public void Fatal(object message, Exception e) { Write("FATAL", message, e); }

        private void Write(string level, object message, Exception e)
        {
            var line = new StringBuilder();
            line.AppendFormat(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} {1} [{2}] {3}",
                DateTime.Now, level, System.Threading.Thread.CurrentThread.ManagedThreadId, message);
            for (var exception = e; exception != null; exception = exception.InnerException)
            {
                line.AppendLine();
                line.Append(exception.GetType()).Append(": ").Append(exception.Message);
                line.AppendLine();
                line.Append(exception.StackTrace);
            }

            lock (_lock)
                File.AppendAllText(CurrentFile, line.AppendLine().ToString());
        }
    }
}
