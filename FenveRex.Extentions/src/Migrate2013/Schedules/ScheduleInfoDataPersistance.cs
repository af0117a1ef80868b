/*
 * Defines and looks up the extensible storage schema used to keep serialized ScheduleInfo data on
 * schedule views, and searches a document for the schedule carrying a given configuration
 * identifier. The schema has one string-to-string map field, and the serialized XML is kept under
 * a key equal to the field name. Writers call GetOrCreateSchema so the schema exists before
 * storing. The search uses GetSchema, so a document where nothing was ever stored finds no
 * schedule and returns null. Failures are logged and turned into null results.
 */
using NordeMex.DebugUtilities;
using NordeMex.Utilities.SerializationUtils;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenveRex.Extentions.Migrate2013.Schedules
{
    public static class ScheduleInfoDataPersistance
    {
        static Guid _schemaGuid = new Guid("0DCC32FB-D56E-458B-9AA1-642019A48480");
        static string _schemaName = "tools4Revit_ScheduleInfo";
        static string _documentation = "Schema for Additional Schedule information.";
        static string _fieldName = "ScheduleInfo";

        public static string FieldName
        {
            get
            {
                return _fieldName;
            }
        }
        private static Schema CreateSchema()
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(_schemaGuid);
            // Public read and write access lets any add-in read and change the stored data.
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemaBuilder.SetVendorId("AGAC");
            schemaBuilder.SetSchemaName(_schemaName);
            if (_documentation != null)
            {
                schemaBuilder.SetDocumentation(_documentation);
            }
            // This single map field is the entire schema; ScheduleInfo.PersistOn and the search
            // below both rely on its name and its string-to-string types.
            FieldBuilder fieldBuilder = schemaBuilder.AddMapField(_fieldName, typeof(string), typeof(string));
            fieldBuilder.SetDocumentation(_documentation);
            Schema schema = schemaBuilder.Finish();
            return schema;
        }

        public static Schema GetSchema()
        {
            try
            {
                Schema schema = Schema.Lookup(_schemaGuid);
                return schema;
            }
            catch (Exception exception)
            {
                DebugUtils.WriteLine("  GetSchema()  ", exception);
            }
            return null;
        }

        public static Schema GetOrCreateSchema()
        {
            try
            {
                Schema schema = Schema.Lookup(_schemaGuid);
                if (schema == null)
                {
                    // Lookup comes first because a schema with this GUID can only be built once
                    // per session.
                    schema = CreateSchema();
                }
                return schema;
            }
            catch (Exception exception)
            {
                DebugUtils.WriteLine("  GetOrCreateSchema()  ", exception);
            }
            return null;
        }

        public static ViewSchedule GetScheduleByExtendedDataScheduleInfo(Document document, string configurationUID)
        {
            try
            {
                Schema schema = GetSchema();
                if (schema != null)
                {
                    ElementClassFilter typeFilter = new ElementClassFilter(typeof(ViewSchedule));
                    FilteredElementCollector elementCollector = new FilteredElementCollector(document);
                    elementCollector.WherePasses(typeFilter);
                    // Scans every ViewSchedule in the document and returns the first whose stored
                    // configuration identifier equals the argument exactly, compared with ==, so
                    // identifiers differing only in case do not match.
                    foreach (Element element in elementCollector)
                    {
                        if (element != null)
                        {
                            Entity entity = element.GetEntity(schema);
                            if (entity != null)
                            {
                                if (entity.IsValid())
                                {
                                    IDictionary<string, string> collectionOfProperties = entity.Get<IDictionary<string, string>>(FieldName);
                                    // A map without the field-name key, or a null deserialization
                                    // result, throws here or on the next line; the catch below
                                    // then ends the whole scan and the method returns null.
                                    ScheduleInfo info = Serializer.DeserializeXml(collectionOfProperties[FieldName], typeof(ScheduleInfo)) as ScheduleInfo;
                                    if (info.ConfigurationUID == configurationUID)
                                    {
                                        return element as ViewSchedule;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtils.WriteLine("  GetScheduleByExtendedDataScheduleInfo(Autodesk.Revit.DB.Document document, string configurationUID)  ", exception);
            }
            return null;
        }
    }
}
