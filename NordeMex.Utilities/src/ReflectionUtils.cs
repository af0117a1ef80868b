/*
 * Adds one DataTable column per public field of dataClass, named and typed after the field. Names
 * the table already has are skipped, so repeated calls add nothing new.
 */
using System.Data;
using System.Reflection;

namespace NordeMex.Utilities
{
    public class ReflectionUtils
    {
        public static void GetDataColumnsFromClass<dataClass>(ref System.Data.DataTable table) where dataClass : class
        {
            FieldInfo[] fields = typeof(dataClass).GetFields();

            foreach (FieldInfo fInfo in fields)
            {
                if (!table.Columns.Contains(fInfo.Name))
                {
                    DataColumn col = new DataColumn(fInfo.Name, fInfo.FieldType);
                    table.Columns.Add(col);
                }
            }
        }
    }
}
