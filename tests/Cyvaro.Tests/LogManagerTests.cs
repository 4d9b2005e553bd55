/*
 * Checks that LogManager.Trace writes through System.Diagnostics.Trace. A listener over a
 * StringWriter is added, one information line and one exception line are traced, and each line
 * must read category, source, then the message parts or the exception.
 */
using System.Diagnostics;
using System.IO;
using Cyvaro.FrameWork.LogManagement;
using Xunit;

namespace Cyvaro.Tests
{
    public class LogManagerTests
    {
        [Fact]
        public void TraceLinesReachTheTraceListeners()
        {
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                LogManager.Trace("Billing", TraceCategoryType.Information, "invoice", "42");
                LogManager.Trace("Billing", new IOException("disk full"));
                listener.Flush();
            }
            finally
            {
                // Removing the listener in finally keeps it out of the process-wide
                // Trace.Listeners collection for later tests, even if a Trace call throws.
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("Information: Billing: invoice 42", log.ToString());
            Assert.Contains("Exception: Billing: System.IO.IOException: disk full", log.ToString());
        }
    }
}
