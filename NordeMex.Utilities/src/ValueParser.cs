/*
 * Parses booleans leniently. Null, DBNull, blank text and anything bool.TryParse rejects all give
 * false, so a false result cannot be told apart from a failed parse.
 */
using System;

namespace NordeMex.Utilities
{
    public class ValueParser
    {

        public static bool TryParseToBool(object value)
        {
            bool retVal = false;
            try
            {
                if (value != null && !(value is System.DBNull))
                {
                    // Objects go through ToString, so a boxed true and the string "True" both
                    // parse to true.
                    retVal = ValueParser.TryParseToBool(value.ToString());
                }
            }
            catch { }
            return retVal;
        }
        public static bool TryParseToBool(string value)
        {
            bool retVal = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    bool.TryParse(value, out retVal);
                }
            }
            catch { }
            return retVal;
        }
    }
}
