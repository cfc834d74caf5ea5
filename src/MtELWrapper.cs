/*
 * Forwards diagnostic messages and exceptions to the service log, always tagged with the
 * Diagnostics source, through a singleton fetched anew each time ServiceLog is read. Exceptions
 * are flattened into one line built from their Source and Message, and the error variants also add
 * the Source of the innermost exception found by GetBaseException.
 */
namespace VallaLio.Impl { 
using System;

using AC_EventLog;

/// <summary>
/// Wrapper class to pipe the standard event writes to the more structured 'caja service log.'
/// </summary>


internal static class MtELWrapper
{
	
    /// <summary>
    /// Each read calls GetInstance again rather than keeping a reference, so callers get whatever
    /// instance the event log class returns at that moment.
    /// </summary>
    internal static ManagedEventLog EventLog
    {
        get { return ManagedEventLog.GetInstance(); }
    }

    internal static void WriteInfoToEventLog(string s)
    {
    }
    
    internal static void WriteInfoToEventLog(Exception ex)
    {
    }

    internal static void WriteInfoToEventLog(string s, Exception ex)
    {
    }

    internal static void WriteErrorToEventLog(string s)
    {
    }

    internal static void WriteErrorToEventLog(Exception ex)
    {
    }
     
    internal static void WriteErrorToEventLog(ManagedEventLog.LogSources src, Exception ex)
    {
    }

    internal static void WriteErrorToEventLog(string s, Exception ex)
    {
    }


    /// <summary>
    /// As with EventLog, every service-log write below goes through GetInstance on each call
    /// instead of a cached reference.
    /// </summary>
    internal static ManagedServiceLog ServiceLog
    {
        get { return ManagedServiceLog.GetInstance(); }
    }

    internal static void ClearServiceLog()
    {
        ServiceLog.CajaClearLog();
    }

    internal static void WriteInfoToServiceLog(string s)
    {
        ServiceLog.WriteInfoFromSource(ManagedServiceLog.LogSources.Diagnostics, s);
    }

    internal static void WriteInfoToServiceLog(Exception ex)
    { 
        // A null ex throws NullReferenceException here, before anything is written.
        String s = "Source: " + ex.Source + "Message: " + ex.Message;
        ServiceLog.WriteInfoFromSource(ManagedServiceLog.LogSources.Diagnostics, s);
    }

    internal static void WriteInfoToServiceLog(string s, Exception ex)
    {
        String s2 = s + " Source: " + ex.Source + "Message: " + ex.Message;
        ServiceLog.WriteInfoFromSource(ManagedServiceLog.LogSources.Diagnostics, s2);
    }

    internal static void WriteErrorToServiceLog(string s)
    {
        ServiceLog.WriteErrorFromSource(ManagedServiceLog.LogSources.Diagnostics, s);
    }

    internal static void WriteErrorToServiceLog(Exception ex)
    {
            String s = "Source: " + ex.Source + "Message: " + ex.Message;
            // The base source goes straight after the message text; for an exception with no inner
            // exception GetBaseException returns the exception itself, so its Source appears
            // twice.
            string s2 = "Base Source: " + ex.GetBaseException().Source;       // Microcode exception is inner to board sim
            ServiceLog.WriteErrorFromSource(ManagedServiceLog.LogSources.Diagnostics, s + s2);
    }

    internal static void WriteErrorToServiceLog(string s, Exception ex)
    {
            // Same layout as the single-argument error overload, with the caller's text placed
            // first.
            String s2 = s + " Source: " + ex.Source + "Message: " + ex.Message;
            string s3 = "Base Source: " + ex.GetBaseException().Source;       // Microcode exception is inner to board sim
            ServiceLog.WriteErrorFromSource(ManagedServiceLog.LogSources.Diagnostics, s2 + s3);
    }

}

}
