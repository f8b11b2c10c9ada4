// Stand-in for the Belbeto platform's Belbeto.Framework.LogHelper: the portal's error log, here the trace output.
using System;
using System.Diagnostics;

namespace Belbeto.Framework
{
    public static class LogHelper
    {
        public static void HandleException(Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}
