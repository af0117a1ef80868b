/*
 * Creates, finds, writes and reads Revit extensible storage schemas and the entities that attach
 * them to elements. Every schema built here carries the shared VendorId and public read access.
 * Write access is Vendor or Public depending on the method. Schemas are found in two ways. One is
 * by GUID through Schema.Lookup, with a build on a miss. The other is by name, scanning all loaded
 * schemas for one with which some given element holds a valid entity; the create paths that follow
 * a name search use a fresh GUID each time. SetSchemaEntity and SetStringSchemaEntity build an
 * entity and attach it to an element, GetEntityValueString reads a string field back, and the
 * erase methods remove schemas together with their data. Many methods catch exceptions, log them
 * through DebugUtils and return null.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using NordeMex.DebugUtilities;
#endregion

namespace NordeMex.ElementUtils.ExtensibleStorageUtils
{
    /// <summary>    ///  SchemaUtils for reading, creating, getting  schemas and entities  ///     as well inserting and reading different type fields of entities     /// </summary>
    public class SchemaUtils
    {
        /// <summary>
        /// Stamped onto every schema this class builds. For schemas with Vendor write access, Revit
        /// allows entity writes only from add-ins registered under this vendor id.
        /// </summary>
        public static string VendorId = "NORSATIA";

        /// <summary>
        /// Schema.Lookup returns null when no schema with this GUID is loaded in the session.
        /// </summary>
        public static Schema GetSchema(Guid guid)
        {
            return Schema.Lookup(guid);
        }

        /// <summary>
        /// Reuses whatever schema is already registered for the GUID. Only the first call's name
        /// and field take effect; later calls with another name or field still receive the original
        /// schema.
        /// </summary>
        public static Schema CreateAccesSchema(string schemaName, Guid guid, string schemaField)
        {
            Schema sch = Schema.Lookup(guid);
            if (sch == null)
            {
                sch = CreateSchema(schemaName, guid, schemaField);
            }
            return sch;
        }

        /// <summary>
        /// Builds a single string-field schema that only VendorId may write. Revit rejects building
        /// a second schema with a GUID that is already registered, so callers such as
        /// CreateAccesSchema look the GUID up first.
        /// </summary>
        public static Schema CreateSchema(string SchemaName, Guid guid, string schemaField)
        {
           
            SchemaBuilder scBuilder = new SchemaBuilder(guid);
           
            ////// Set read/write access levels.
            scBuilder.SetReadAccessLevel(AccessLevel.Public);
            scBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

            scBuilder.SetVendorId(VendorId);

            // create a field to store value of string type.
            scBuilder.AddSimpleField(schemaField, typeof(string));

            scBuilder.SetSchemaName(SchemaName);

            // finalize the creation 
            return scBuilder.Finish();
        }


        /// <summary>
        /// Takes a new GUID on every call, so two calls with the same name produce two separate
        /// schemas. Finding one later depends on the name-and-entity scan rather than on a GUID.
        /// Every field in fieldNames is typed as string.
        /// </summary>
        public static Schema CreateSchema(string schemaName, string[] fieldNames, string documentation)
        {
            Guid guid = Guid.NewGuid();
            SchemaBuilder scBuilder = new SchemaBuilder(guid);

            ////// Set read/write access levels.
            scBuilder.SetReadAccessLevel(AccessLevel.Public);
            scBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

            scBuilder.SetVendorId(VendorId);

            scBuilder.SetSchemaName(schemaName);

            if (documentation != null)
            {
                scBuilder.SetDocumentation(documentation);
            }

            // create a field to store value of string type.
            foreach (string fieldName in fieldNames)
            {
                scBuilder.AddSimpleField(fieldName, typeof(string));
            }
            // finalize the creation 
            return scBuilder.Finish();
        }

        /// <summary>
        /// Unlike the vendor builders, this one grants public write access. Without both fieldName
        /// and type the schema gets no field at all. The same documentation text goes on both the
        /// schema and its field.
        /// </summary>
        public static Schema CreateSchema(string schemaName, Guid schemaGuid, UnitType unitType = UnitType.UT_Number, string fieldName = null, string documentation = null, Type type = null)
        {
            SchemaBuilder scBuilder = new SchemaBuilder(schemaGuid);

            ////// Set read/write access levels.
            scBuilder.SetReadAccessLevel(AccessLevel.Public);
            scBuilder.SetWriteAccessLevel(AccessLevel.Public);

            scBuilder.SetVendorId(VendorId);

            scBuilder.SetSchemaName(schemaName);

            if (documentation != null)
            {
                scBuilder.SetDocumentation(documentation);
            }

            // create a field to store value of the given type.
            if (fieldName != null && type != null)
            {
                FieldBuilder fBuilder = scBuilder.AddSimpleField(fieldName, type);

                if (documentation != null)
                {
                    fBuilder.SetDocumentation(documentation);
                }

                // Only fields whose type needs units get a unit type; other types carry none, so
                // unitType is ignored for them.
                if (fBuilder.NeedsUnits())
                {
                    fBuilder.SetUnitType(unitType);
                }
            }


            // finalize the creation 
            return scBuilder.Finish();
        }

        /// <summary>
        /// Matches the preceding overload step for step, except that write access is limited to
        /// VendorId.
        /// </summary>
        public static Schema CreateSchemaAccessLevelVendor(string schemaName, Guid schemaGuid, UnitType unitType = UnitType.UT_Number, string fieldName = null, string documentation = null, Type type = null)
        {
            SchemaBuilder scBuilder = new SchemaBuilder(schemaGuid);

            ////// Set read/write access levels.
            scBuilder.SetReadAccessLevel(AccessLevel.Public);
            scBuilder.SetWriteAccessLevel(AccessLevel.Vendor);  // others cannot annotate their elements

            scBuilder.SetVendorId(VendorId);

            scBuilder.SetSchemaName(schemaName);

            if (documentation != null)
            {
                scBuilder.SetDocumentation(documentation);
            }

            // create a field to store value of the given type.
            if (fieldName != null && type != null)
            {
                FieldBuilder fBuilder = scBuilder.AddSimpleField(fieldName, type);

                if (documentation != null)
                {
                    fBuilder.SetDocumentation(documentation);
                }

                if (fBuilder.NeedsUnits())
                {
                    fBuilder.SetUnitType(unitType);
                }
            }


            // finalize the creation 
            return scBuilder.Finish();
        }

        /// <summary>
        /// Fixes the field type to string. The UT_Length passed along is then not applied, because
        /// a string field needs no units and the builder only sets a unit type when NeedsUnits is
        /// true.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Guid guid, string fieldName, string documentation)
        {
            return GetOrCreateSchema(schemaName, guid, UnitType.UT_Length, fieldName, documentation, typeof(string));
        }

        /// <summary>
        /// Reuses the schema already loaded for the GUID, or else builds a public-write schema with
        /// the given field. Any failure is logged and null is returned, so callers have to check
        /// for null.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Guid guid, UnitType unitType, string fieldName, string documentation, Type type)
        {
            try
            {
                Schema sch = Schema.Lookup(guid);
                if (sch == null)
                {
                    sch = CreateSchema(schemaName, guid, unitType, fieldName, documentation, type);
                }
                return sch;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" GetOrCreateSchema(string schemaName, Guid guid)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Looks first for a schema with this name that some non-type element of the given
        /// categories already uses. Only when none is found, and createIfNotExist is true, is a new
        /// string-field schema made under a fresh GUID. A schema with this name that no such
        /// element uses yet is not found, so another schema with the same name gets created.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Document document, BuiltInCategory[] builtInCategories, string[] fieldNames, string documentation, bool createIfNotExist = true)
        {
            try
            {
                Schema sch = null;

                sch = GetSchemaByNameAndValidEntityByElements(schemaName, document, builtInCategories);

                if (sch == null)
                {
                    if (createIfNotExist)
                    {
                        sch = CreateSchema(schemaName, fieldNames, documentation);
                    }
                }

                return sch;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" GetOrCreateSchema(string schemaName, Element[] elements)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Copies the array into a list for the scan, and on a miss builds a public-write schema
        /// under a new GUID. A null elements array throws inside the copy loop and ends in the
        /// catch, which returns null.
        /// </summary>
        public static Schema GetOrCreateSchema(string schemaName, Element[] elements, UnitType unitType = UnitType.UT_Number, string fieldName = null, string documentation = null, Type type = null)
        {
            try
            {
                Schema sch = null;

                List<Element> elems = new List<Element>();

                foreach (Element el in elements)
                {
                    elems.Add(el);
                }

                sch = GetSchemaByNameAndValidEntityByElements(schemaName, elems);

                if (sch == null)
                {
                    sch = CreateSchema(schemaName, Guid.NewGuid(), unitType, fieldName, documentation, type);
                }

                return sch;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" GetOrCreateSchema(string schemaName, Element[] elements)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Tests every loaded schema against every non-type element of each category. It returns
        /// the first schema whose name equals schemaName, compared case-sensitively, and for which
        /// some element holds a valid entity. The collector is rebuilt for each pair of schema and
        /// category, so the cost grows with schemas times categories times elements. Exceptions
        /// from GetEntity are swallowed per element, so one failing element does not stop the scan.
        /// Null is returned when nothing matches.
        /// </summary>
        public static Schema GetSchemaByNameAndValidEntityByElements(string schemaName, Document document, BuiltInCategory[] builtInCategories)
        {
            try
            {
                List<Schema> schemas = Schema.ListSchemas().ToList();

                if (schemas != null && schemas.Count > 0)
                {
                    foreach (Schema schema in schemas)
                    {
                        foreach (BuiltInCategory bic in builtInCategories)
                        {
                            FilteredElementCollector sch_typed_ref = new FilteredElementCollector(document);
                            sch_typed_ref.OfCategory(bic).WhereElementIsNotElementType();
                            foreach (Element element in sch_typed_ref)
                            {
                                if (element != null)
                                {
                                    try
                                    {
                                        Entity entity = element.GetEntity(schema);

                                        if (entity.IsValid())
                                        {
                                            if (schemaName.Equals(schema.SchemaName))
                                            {

                                                return schema;
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }


                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" aaaa  ", ex);
            }

            return null;

        }


        /// <summary>
        /// Uses the same matching rule on a given element list. An empty name, or a null or empty
        /// list, returns null before any scan. An exception outside the per-element try, such as
        /// from listing schemas, also returns null.
        /// </summary>
        public static Schema GetSchemaByNameAndValidEntityByElements(string schemaName, List<Element> elements)
        {
            if (!string.IsNullOrEmpty(schemaName) && elements != null && elements.Count > 0)
            {
                try
                {
                    List<Schema> schemas = Schema.ListSchemas().ToList();

                    if (schemas != null && schemas.Count > 0)
                    {
                        foreach (Schema schema in schemas)
                        {
                            {
                                for (int i = 0; i < elements.Count; i++)
                                {
                                    if (elements[i] != null)
                                    {
                                        try
                                        {
                                            Entity entity = elements[i].GetEntity(schema);

                                            if (entity.IsValid())
                                            {
                                                if (schemaName.Equals(schema.SchemaName))
                                                {

                                                    return schema;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }


                            }
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }

            return null;

        }


        /// <summary>
        /// Gets or creates the schema for the GUID string, then writes Data into the single field
        /// of a fresh entity. SetEntity replaces any entity of this schema that the element already
        /// holds. new Guid throws FormatException for a malformed string. Like any model change,
        /// this has to run inside an open transaction.
        /// </summary>
        public static void SetStringSchemaEntity(Element element, string Data, string schemaName, string schemaGuid, string schemaField)
        {
            ///Create Property identification schema if it does not exist
            Schema propertieschema =
            CreateAccesSchema(schemaName, new Guid(schemaGuid), schemaField);

            if (propertieschema != null)
            {
                ///Create a blank entity to be assigned to the element 
                Entity propertiesPerElem = new Entity(propertieschema);
                ///Assigne the string property to the entity
                Field fkfield = propertieschema.GetField(schemaField);
                propertiesPerElem.Set<string>(schemaField, Data);
                element.SetEntity(propertiesPerElem);
            }

        }

        /// <summary>
        /// Parses the GUID, gets or creates the schema through CreateAccesSchema, and hands the
        /// rest to the overload below. When the schema is created here, its only field is a string,
        /// so only string data fits that field.
        /// </summary>
        public static void SetSchemaEntity(Element element, String schemaField, Object fieldData, string schemaName, string schemaGuid)
        {

            Schema schema =
            CreateAccesSchema(schemaName, new Guid(schemaGuid), schemaField);

            SetSchemaEntity(schema, element, schemaField, fieldData);

        }

        /// <summary>
        /// Picks the typed Set overload from the runtime type of fieldData. That type has to match
        /// the field's declared type, or Entity.Set throws. A value of any other type, or null,
        /// sets no field, yet the entity is still attached to the element and replaces any earlier
        /// entity of this schema. Example: a long value leaves the field at its default.
        /// </summary>
        public static void SetSchemaEntity(Schema schema, Element element, String schemaField, Object fieldData)
        {
            if (schema != null)
            {

                Entity propertiesPerElem = new Entity(schema);

                // fkfield is used only for its UnitType, in the float, double, XYZ and UV
                // branches.
                Field fkfield = schema.GetField(schemaField);

                if (fieldData is int)
                {
                    propertiesPerElem.Set<int>(schemaField, (int)fieldData);
                }
                else if (fieldData is short)
                {
                    propertiesPerElem.Set<short>(schemaField, (short)fieldData);
                }
                else if (fieldData is byte)
                {
                    propertiesPerElem.Set<byte>(schemaField, (byte)fieldData);
                }
                else if (fieldData is double)
                {
                    // Floating-point fields carry the unit type given in the builder, so they are
                    // set with the document's display unit for that unit type.
                    propertiesPerElem.Set<double>(schemaField, (double)fieldData, FenveRex.UnitUtilities.MyUnit.GetDisplayUnitType(element.Document, fkfield.UnitType));
                }
                else if (fieldData is float)
                {
                    // Float, XYZ and UV values go through the same display-unit lookup as double,
                    // based on the UnitType of the field.
                    propertiesPerElem.Set<float>(schemaField, (float)fieldData, FenveRex.UnitUtilities.MyUnit.GetDisplayUnitType(element.Document, fkfield.UnitType));
                }
                else if (fieldData is bool)
                {
                    propertiesPerElem.Set<bool>(schemaField, (bool)fieldData);
                }
                else if (fieldData is string)
                {
                    propertiesPerElem.Set<String>(schemaField, (String)fieldData);
                }
                else if (fieldData is Guid)
                {
                    propertiesPerElem.Set<Guid>(schemaField, (Guid)fieldData);
                }
                else if (fieldData is ElementId)
                {
                    propertiesPerElem.Set<ElementId>(schemaField, (ElementId)fieldData);
                }
                else if (fieldData is XYZ)
                {
                    propertiesPerElem.Set<XYZ>(schemaField, (XYZ)fieldData, FenveRex.UnitUtilities.MyUnit.GetDisplayUnitType(element.Document, fkfield.UnitType));
                }
                else if (fieldData is UV)
                {
                    propertiesPerElem.Set<UV>(schemaField, (UV)fieldData, FenveRex.UnitUtilities.MyUnit.GetDisplayUnitType(element.Document, fkfield.UnitType));
                }
                element.SetEntity(propertiesPerElem);
            }
        }

        /// <summary>
        /// Extensible Storage Upgrade 
        /// Geting rid of the old schemas from already saved structures 
        /// </summary>
        public static void ProceedOldSchemas(Document document)
        {
            Schema oldSchema3_1 = GetSchema(new Guid("d8606e35-d975-41b4-b394-5f9717b4980d"));
            Schema oldSchema3_2 = GetSchema(new Guid("97ec7e5e-dd9d-4a64-b0d0-dfedd85e4b63"));
            // Erasing and regenerating happen only when at least one of the two fixed-GUID schemas
            // is loaded.
            if (oldSchema3_1 != null || oldSchema3_2 != null)
            {
                try
                {
                    // Each erase sits in its own try. When only one of the two schemas is loaded,
                    // the call on the null one fails on its own without stopping the other.
                    Schema.EraseSchemaAndAllEntities(oldSchema3_1, false);
                }
                catch
                {
                }
                try
                {
                    Schema.EraseSchemaAndAllEntities(oldSchema3_2, false);
                }
                catch
                {
                }
                // Regenerates once, after both erasures.
                DocumentRefreshUtils.RegenerateDocument(document);
            }
        }

        /// <summary>
        /// Erases the schema for the GUID string together with all its entities. Unlike
        /// ProceedOldSchemas, it passes true as the second argument. A malformed string, an unknown
        /// GUID or a refused erase is only logged.
        /// </summary>
        public static void EraseSchemaAndAllEntities(string guidString)
        {
            try
            {
                Guid guid = new Guid(guidString);

                Schema schema = GetSchema(guid);
                Schema.EraseSchemaAndAllEntities(schema, true);
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" EraseSchemaAndAllEntities(string guidString)  ", ex);
            }
        }

        /// <summary>
        /// Returns the field's string value. It returns null when the element holds no valid entity
        /// of this schema, or when any call throws, for instance for a field name the schema lacks
        /// or a field that is not a string.
        /// </summary>
        public static string GetEntityValueString(Schema schema, Element element, String fieldName)
        {
            try
            {
                Entity entity = element.GetEntity(schema);
                if (entity != null)
                {
                    if (entity.IsValid())
                    {
                        return entity.Get<string>(fieldName);
                    }
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" aaaa  ", ex);
            }


            return null;
        }

        /// <summary>
        /// Builds the same single string-field schema as the GUID-based CreateSchema, but with
        /// public write access. Exceptions are logged and turned into a null return instead of
        /// being thrown.
        /// </summary>
        public static Schema CreateSchemaPublicString(string SchemaName, Guid guid, string schemaField)
        {
            try
            {
                SchemaBuilder scBuilder = new SchemaBuilder(guid);

            ////// Set read/write access levels.
                scBuilder.SetReadAccessLevel(AccessLevel.Public);
                scBuilder.SetWriteAccessLevel(AccessLevel.Public);

                scBuilder.SetVendorId(VendorId);

            // create a field to store value of string type.
                scBuilder.AddSimpleField(schemaField, typeof(string));

                scBuilder.SetSchemaName(SchemaName);

            // finalize the creation 
                return scBuilder.Finish();
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Makes every name in schemaFields a string field under public write access. Any builder
        /// error, such as a GUID that is already registered, is logged and gives null.
        /// </summary>
        public static Schema CreateSchemaPublicString(string SchemaName, Guid guid, string[] schemaFields)
        {
            try
            {
                SchemaBuilder scBuilder = new SchemaBuilder(guid);

            ////// Set read/write access levels.
                scBuilder.SetReadAccessLevel(AccessLevel.Public);
                scBuilder.SetWriteAccessLevel(AccessLevel.Public);

                scBuilder.SetVendorId(VendorId);

                foreach (string field in schemaFields)
                {
                    scBuilder.AddSimpleField(field, typeof(string));
                }

                scBuilder.SetSchemaName(SchemaName);

            // finalize the creation 
                return scBuilder.Finish();


            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" aaaa  ", ex);
            }
            return null;
        }
    }
}
