/*
 * Static helpers exposed without an instance; the only one that yields a value reports how many
 * bytes of private memory the running process holds.
 */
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
                // Any exception thrown by the object's ToString is caught and dropped, so callers
                // of this overload never see it.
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

        #region Memory Functions
        /// <summary>
        /// Returns bytes, read from a fresh Process snapshot on each call, so the value is current
        /// rather than cached.
        /// </summary>
        public static long GetCurrentProcessPrivateMemorySize64()
        {
            Process proc = Process.GetCurrentProcess();
            return proc.PrivateMemorySize64;
        }
        #endregion
    }
}
