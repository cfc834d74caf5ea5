// Stand-in for the instrument's event and service log library (AC_EventLog): in-memory logs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AC_EventLog
{
    /// <summary>
    /// One log entry: source, severity, time and text.
    /// </summary>
    public class ManagedLogEntry
    {
        /// <summary>Creates an entry written now.</summary>
        public ManagedLogEntry(string source, EventLogEntryType entryType, string message)
        {
            Source = source;
            EntryType = entryType;
            Message = message;
            TimeWritten = DateTime.Now;
        }

        /// <summary>Name of the source that wrote the entry.</summary>
        public string Source { get; private set; }

        /// <summary>Severity.</summary>
        public EventLogEntryType EntryType { get; private set; }

        /// <summary>Local time the entry was written.</summary>
        public DateTime TimeWritten { get; private set; }

        /// <summary>Text.</summary>
        public string Message { get; private set; }
    }

    /// <summary>
    /// Snapshot of a log's entries, oldest first.
    /// </summary>
    public class ManagedLogView
    {
        /// <summary>Creates a snapshot of the given entries.</summary>
        public ManagedLogView(IList<ManagedLogEntry> entries)
        {
            Entries = entries;
        }

        /// <summary>Entries, oldest first.</summary>
        public IList<ManagedLogEntry> Entries { get; private set; }
    }

    /// <summary>
    /// Log kept in memory; entries are tagged with a source of type TSource.
    /// </summary>
    public abstract class ManagedLog<TSource> where TSource : struct
    {
        /// <summary>Lock guarding the entries.</summary>
        protected readonly object Sync = new object();

        /// <summary>Entries in the order written.</summary>
        protected readonly List<ManagedLogEntry> Entries = new List<ManagedLogEntry>();

        /// <summary>Writes an information entry from the given source.</summary>
        public void WriteInfoFromSource(TSource source, string message)
        {
            Append(new ManagedLogEntry(source.ToString(), EventLogEntryType.Information, message));
        }

        /// <summary>Writes an error entry from the given source.</summary>
        public void WriteErrorFromSource(TSource source, string message)
        {
            Append(new ManagedLogEntry(source.ToString(), EventLogEntryType.Error, message));
        }

        /// <summary>Adds an entry to the log.</summary>
        protected virtual void Append(ManagedLogEntry entry)
        {
            lock (Sync)
            {
                Entries.Add(entry);
            }
        }
    }

    /// <summary>
    /// The instrument's event log.
    /// </summary>
    public class ManagedEventLog : ManagedLog<ManagedEventLog.LogSources>
    {
        private static readonly ManagedEventLog instance = new ManagedEventLog();

        /// <summary>Sources that write to the event log.</summary>
        public enum LogSources
        {
            LogFrontPanel,
            MtObjectsSys
        }

        private ManagedEventLog()
        {
        }

        /// <summary>The one event log of the process.</summary>
        public static ManagedEventLog GetInstance()
        {
            return instance;
        }
    }

    /// <summary>
    /// The instrument's service log; writes made while it is suspended are held back until it is restored.
    /// </summary>
    public class ManagedServiceLog : ManagedLog<ManagedServiceLog.LogSources>
    {
        private static readonly ManagedServiceLog instance = new ManagedServiceLog();

        private readonly List<ManagedLogEntry> pending = new List<ManagedLogEntry>();

        private bool suspended;

        /// <summary>Sources that write to the service log.</summary>
        public enum LogSources
        {
            Diagnostics
        }

        private ManagedServiceLog()
        {
        }

        /// <summary>The one service log of the process.</summary>
        public static ManagedServiceLog GetInstance()
        {
            return instance;
        }

        /// <summary>Removes every entry, held-back ones included.</summary>
        public void CajaClearLog()
        {
            lock (Sync)
            {
                Entries.Clear();
                pending.Clear();
            }
        }

        /// <summary>Holds back new entries until RestoreLog.</summary>
        public void SuspendLog()
        {
            lock (Sync)
            {
                suspended = true;
            }
        }

        /// <summary>Adds the held-back entries and resumes logging.</summary>
        public void RestoreLog()
        {
            lock (Sync)
            {
                Entries.AddRange(pending);
                pending.Clear();
                suspended = false;
            }
        }

        /// <summary>Snapshot of the named log, ordered by time written.</summary>
        public ManagedLogView OrderManagedServiceLog(string logName)
        {
            lock (Sync)
            {
                return new ManagedLogView(Entries.OrderBy(e => e.TimeWritten).ToList());
            }
        }

        /// <summary>Adds the entry, or holds it back while suspended.</summary>
        protected override void Append(ManagedLogEntry entry)
        {
            lock (Sync)
            {
                if (suspended)
                {
                    pending.Add(entry);
                }
                else
                {
                    Entries.Add(entry);
                }
            }
        }
    }
}
