using System;
using NordeMex.DebugUtilities;
using Xunit;

namespace Tests.Part001
{
    public class DebugUtilsTests
    {
        class ThrowingToString
        {
            public override string ToString() { throw new InvalidOperationException("bad"); }
        }

        [Fact]
        public void ReportingNeverThrowsAndMemoryProbeGivesBytes()
        {
            DebugUtils.WriteLine("source");
            DebugUtils.WriteLine("source", new Exception("x"));
            DebugUtils.WriteLine("source", new Exception("x"), new ThrowingToString());
            DebugUtils.WriteLine(new Exception("x"));
            Assert.True(DebugUtils.GetCurrentProcessPrivateMemorySize64() >= 0);
        }

        class ThrowingListener : System.Diagnostics.TraceListener
        {
            public override void Write(string message) { throw new InvalidOperationException("listener"); }
            public override void WriteLine(string message) { throw new InvalidOperationException("listener"); }
        }

        [Fact]
        public void PrintAndLogNeverThrowsEvenWhenTheTraceOutputFails()
        {
            var listener = new ThrowingListener();
            System.Diagnostics.Trace.Listeners.Add(listener);
            try
            {
                DebugUtils.PrintAndLog("message");
                DebugUtils.PrintAndLog(null, false, false);
                DebugUtils.DebugExeption(new Exception("x"));
                DebugUtils.DebugExeption(null);
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(listener);
            }
        }
    }
}
