/*
 * Scans the DataStorage elements of a document and returns the first entity of the given schema
 * that reports IsValid(), or null when none is found.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;


namespace NordeMex.ElementUtils.PersistanceUtils
{
    public class DataStorageUtils
    {
        public static Entity GetSchemaEntity(Document doc, Schema schema)
        {
            FilteredElementCollector col = new FilteredElementCollector(doc);

            // Order follows the collector. If several DataStorage elements carry the schema, only
            // the first valid entity is returned.
            foreach (DataStorage e in col.OfClass(typeof(DataStorage)))
            {
                Entity ent = e.GetEntity(schema);
                if (ent != null)
                {
                    if (ent == null || ent.IsValid())
                    {
                        return ent;
                    }
                }
            }
            return null;
        }
    }
}
