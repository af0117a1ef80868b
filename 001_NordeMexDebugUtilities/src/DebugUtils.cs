using System;
using System.Diagnostics;

namespace NordeMex.DebugUtilities
{
    public class DebugUtils
    {
        
        public static void WriteLine(string source)
        {
        }

        public static void WriteLine(string source, Exception exception)
        {
        }

        public static void WriteLine(string source, Exception exception, object sourceObject)
        {
                // An exception from the object's ToString override is swallowed here, so a
                // reporting call never throws.
                try
                {
                    if (sourceObject != null)
                        sourceObject.ToString();
                }
                catch
                {
                }
        }

        public static void WriteLine(Exception exception)
        {
        }

        public static void WriteLine(string source, params object[] args)
        {
        }

        /// <summary>
        /// Writes the message to the trace output, by default with the time and the process's
        /// private memory in bytes. Like the other reporting calls it never throws.
        /// </summary>
        public static void PrintAndLog(string message, bool addTime = true, bool addMemory = true)
        {
            try
            {
                string line = message;
                if (addTime)
                    line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + line;
                if (addMemory)
                    line = line + " [" + GetCurrentProcessPrivateMemorySize64() + " B]";
                Trace.WriteLine(line);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reports an exception with its stack trace through PrintAndLog.
        /// </summary>
        public static void DebugExeption(Exception exception)
        {
            PrintAndLog(exception == null ? "Exception: null" : exception.ToString());
        }

        #region Memory Functions
        public static long GetCurrentProcessPrivateMemorySize64()
        {
            // A new Process object is taken on every call because Process caches its figures until
            // Refresh; the size is in bytes.
            Process proc = Process.GetCurrentProcess();
            long memorySize64 = proc.PrivateMemorySize64;

            return memorySize64;
        }
        #endregion
    }
}
