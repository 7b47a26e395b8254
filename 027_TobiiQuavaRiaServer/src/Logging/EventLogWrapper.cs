using System.Diagnostics;

namespace Tobii.QuavaRia.Server.Logging
{
    /// <summary>
    /// The Windows event log behind IEventLog.
    /// </summary>
    public sealed class EventLogWrapper : IEventLog
    {
        private readonly EventLog _eventLog;

        public EventLogWrapper(EventLog eventLog)
        {
            _eventLog = eventLog;
        }

        public string Source
        {
            get { return _eventLog.Source; }
            set { _eventLog.Source = value; }
        }

        public void WriteEntry(int id, string message, EventLogEntryType eventLogEntryType)
        {
            _eventLog.WriteEntry(message, eventLogEntryType, id);
        }

        public void Dispose()
        {
            _eventLog.Dispose();
        }

        public EventLogEntryCollection RetrieveAllLogEntries()
        {
            return _eventLog.Entries;
        }
    }
}
