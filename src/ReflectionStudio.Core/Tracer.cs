/*
 * Writes an error message to the Trace listeners, followed on a new line by the exception's text.
 */
using System;
using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string strMessage, Exception ex)
        {
            Trace.TraceError(strMessage + Environment.NewLine + ex);
        }
    }
}
