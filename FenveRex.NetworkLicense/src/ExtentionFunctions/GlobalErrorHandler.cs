/*
 * Reports whether XML serialization is failing: HaveGlobalErrors writes and deletes a throwaway
 * file through ApplicationData, then checks the time stamped by SetLastSerializationError, which
 * Serializer calls when it cannot build an XmlSerializer.
 */
using System;


namespace FenveRex.NetworkLicense.ExtentionFunctions
{
    public class GlobalErrorHandler
    {
        /// <summary>
        /// Starts far in the past, so no error is reported until one is stamped.
        /// </summary>
        static DateTime LastSerializationError = new DateTime(2000, 1, 1);
        public class TestSerialization
        {
            public DateTime RunTime;
            public TestSerialization()
            { }
            public TestSerialization(DateTime RunTime)
            {
                this.RunTime = RunTime;
            }
        }
        public static bool HaveGlobalErrors()
        {

            try
            {
                TestSerialization test = new TestSerialization(DateTime.Now);
                ApplicationData.SerializeXml(test, "_TestSerialization");
                ApplicationData.DeleteFile("_TestSerialization");
                // Days counts whole days, so an error stamped 23 hours ago gives 0 and returns
                // true; a serializer failure inside SerializeXml throws nothing but stamps this
                // time.
                if ((DateTime.Now - LastSerializationError).Days > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return true;
            }
        }
        public static void SetLastSerializationError()
        {
            LastSerializationError = DateTime.Now;
        }
    }
}
