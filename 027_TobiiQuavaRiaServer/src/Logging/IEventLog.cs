namespace Tobii.QuavaRia.Server.Logging
{
    using System.Diagnostics;

    /// <summary>
    /// Wraps the Windows EventLog class and enables accessing features
    /// through an testable interface. The EventLog class is handling calls
    /// to the Windows registry. Some operations e.g. RegisterSource call
    /// internally an UnmanagedCode.Demand() and there are no fallback
    /// procedure to follow when these fail. 
    /// This leads to internal errors if permissions doesnt work.  
    /// </summary>
    public interface IEventLog
    {
        /// <summary>
        /// Event source name used when writing entries.
        /// </summary>
        string Source { get; set; }

        /// <summary>
        /// The id is the event identifier recorded with the entry.
        /// </summary>
        void WriteEntry(int id, string message, EventLogEntryType eventLogEntryType);

        /// <summary>
        /// Declared here so the wrapper can be disposed through the interface.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Returns every entry in the log.
        /// </summary>
        EventLogEntryCollection RetrieveAllLogEntries();
    }
}
