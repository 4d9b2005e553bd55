/*
 * Writes Windows event log entries under one fixed source name, as errors unless told otherwise.
 * Exceptions are logged with ToString(), and a null exception is logged as placeholder text.
 */
using System.Diagnostics;

namespace DalvoZa.OfficeAddinModule
{
    static class EventLogger
    {
        private static string Source = "ARC.EventSource";

        public static void WriteLog(string message, EventLogEntryType type = EventLogEntryType.Error)
        {
            EventLog.WriteEntry(EventLogger.Source, message, type);
        }

        public static void WriteLog(System.Exception exception, EventLogEntryType type = EventLogEntryType.Error)
        {
            EventLog.WriteEntry(EventLogger.Source, (exception != null ? exception.ToString() : "Null exception"), type);
        }
    }
}
