/*
 * Checks that SLMTraceListener ends a Trace.WriteLine record with the category, the message, and
 * the full name of the calling method, followed by a space and a newline.
 */
using System;
using System.Diagnostics;
using System.IO;
using BelneLia.SLM.SLMCommute.Log;
using Xunit;

namespace SLMConfiguration.Tests
{
    public class SLMTraceListenerTests
    {
        [Fact]
        public void WriteLineFollowsTheMessageWithTheCallingMethod()
        {
            var output = new StringWriter();
            var listener = new SLMTraceListener(output);
            Trace.Listeners.Add(listener);
            try
            {
                Trace.WriteLine("server added", "INFO");
            }
            finally
            {
                // Trace.Listeners is process-wide, so the finally removes the listener to keep it
                // from catching later traces.
                Trace.Listeners.Remove(listener);
            }

            Assert.EndsWith("INFO: server added: Function: " + typeof(SLMTraceListenerTests).FullName + "."
                + nameof(WriteLineFollowsTheMessageWithTheCallingMethod) + " " + Environment.NewLine, output.ToString());
        }
    }
}
