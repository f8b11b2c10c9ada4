// Stand-in for the Belbeto platform's Belbeto.Framework.LogHelper: writes a handled exception to the error log
// (standard error here).
using System;

namespace Belbeto.Framework
{
    public static class LogHelper
    {
        public static void HandleException(Exception ex)
        {
            Console.Error.WriteLine(ex);
        }
    }
}
