using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;

namespace BelneLia.SLM.SLMCommute.Log
{
    /// <summary>
    /// Each line gets a prefix of local date-time and a millisecond count, and a suffix naming the
    /// type and method of the first caller outside System and this listener. The static TraceSwitch
    /// "SLMTraceSwitch" sets the level that DnsHelper checks before tracing errors.
    /// </summary>
    public class SLMTraceListener : TextWriterTraceListener
    {
        // Function Constructor.
        public SLMTraceListener(Stream stream, String name) : base(stream, name) { }
        public SLMTraceListener(Stream stream) : base(stream) { }
        public SLMTraceListener(string fileName, string name) : base(fileName, name) { }
        public SLMTraceListener(string fileName) : base(fileName) { }
        public SLMTraceListener(TextWriter writer, string name) : base(writer, name) { }
        public SLMTraceListener(TextWriter writer) : base(writer) { }

        // Sample Switch
        public static readonly TraceSwitch TraceSwitch = new TraceSwitch("SLMTraceSwitch", "SLM Trace Switch");

        // Function to Write Message. Format Output such that Trace events are time stamped.
        public override void Write(string message)
        {
            base.Write(DateTime.Now.ToString());
            base.Write(" ");
            // Ticks are 100 ns units, so dividing by 10000 gives milliseconds since 0001-01-01;
            // 5,000,000,000 ticks give 500000.
            long milliseconds = DateTime.Now.Ticks / 10000;
            base.Write(milliseconds.ToString());
            base.Write(" ");
            base.Write(message + getPreambleMessage());
        }

        // Function to Write Message. Format Output such that Trace events are time stamped also include new line
        public override void WriteLine(string message)
        {
            base.Write(DateTime.Now.ToString());
            base.Write(" ");
            long milliseconds = DateTime.Now.Ticks / 10000;
            base.Write(milliseconds.ToString());
            base.Write(" ");
            // The prefix goes out through Write, so only this last call ends the line and one
            // trace event stays on one line.
            base.WriteLine(message + getPreambleMessage());
        }
        private string GetStackTraceMessage()
        {
            //Create StringBuilder to record Method Logging
            var methodsMessage = new StringBuilder();

            var stackTrace = new StackTrace(true);
            for (int index = 0; index < stackTrace.FrameCount; index++)
            {
                //Retrieve StackFrame from StackTrace Frame Index
                var stackFrame = stackTrace.GetFrame(index);

                //Log Method Name from Frame
                methodsMessage.Append(" Method:");
                methodsMessage.Append(stackFrame.GetMethod());

                //Log FileName and LineNumber from Frame
                methodsMessage.Append(" File: ");
                methodsMessage.Append(stackFrame.GetFileName());
                methodsMessage.Append(" Line Number: ");
                methodsMessage.Append(stackFrame.GetFileLineNumber());
            }
            return methodsMessage.ToString();
        }

        // Function to Get Preamble Message by method calling this function
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getPreambleMessage()
        {
            //Create StringBuilder to record Method Logging
            var methodsMessage = new StringBuilder();
            var stackTrace = new StackTrace();
            int index = 0; //keep track of method invovked
            string runtimeType = null;
            MethodBase methodInfo; //reference to methodInfo of the method that called   Write() or WriteLine()
            do
            {
                // Frame 0 is this method, so the walk starts at 1, and NoInlining keeps that frame
                // in place. Frames of System types such as Trace and of this listener are passed
                // over until the first calling frame is reached.
                index++;
                methodInfo = stackTrace.GetFrame(index).GetMethod();
                runtimeType = methodInfo.ReflectedType.FullName;
            } while (runtimeType.StartsWith("System") || runtimeType.EndsWith("SLMTraceListener"));

            // Gives text such as ": Function: SLMConfiguration.DnsHelper.GetHostName " with a
            // trailing space, and it goes after the message.
            methodsMessage.Append(": Function: ");
            methodsMessage.Append(runtimeType);
            methodsMessage.Append(".");
            methodsMessage.Append(methodInfo.Name);
            methodsMessage.Append(" ");
            return methodsMessage.ToString();

        }



    }

}
