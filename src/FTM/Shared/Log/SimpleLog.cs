/*
 * Writes an exception's full text, stack trace included, as an error to the trace listeners.
 */
using System;
using System.Diagnostics;

namespace FTM.Shared.Log
{
    public static class SimpleLog
    {
        public static void AddError(Exception ex) => Trace.TraceError(ex?.ToString());
    }
}
