/*
 * Holds public static strings, reassignable at runtime, used as column names and a header label
 * for data-reader tables.
 */
using System;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    public class DataReaderGlobalParameters
    {
        public static string columnName_Name = "Name";
        public static string columnName_Type = "Type";

        public static string columnName_Guid = "guid";
        public static string header_ID = "ID";
    }
}
