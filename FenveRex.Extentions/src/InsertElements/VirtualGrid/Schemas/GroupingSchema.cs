/*
 * Defines and writes an extensible storage schema that tags placed family instances with grouping
 * data. The data is a group name, a space id, a type id, and an XML blob of grid position and
 * binding data stored in the TypeName field. CreateAccesSchema reuses the schema already
 * registered under the GUID or builds it. SetSchemaEntity merges one field into the element's
 * existing entity and writes it back, and SetSchemaFieldsXY chains several such writes for a new
 * instance.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace FenveRex.Extentions.InsertElements.VirtualGrid.Schemas
{
    public class GroupingSchema
    {
        public const string groupName = "GroupName";

        public const string spaceID = "SpaceID";

        public const string typeID = "TypeID";

        public const string typeName = "TypeName";

        public const string FlowValue = "FlowValue";

        /// <summary>
        /// XIndex and YIndex are not added as fields by CreateSchema; grid indexes travel inside
        /// the XML in the TypeName field instead.
        /// </summary>
        public const string xIndex = "XIndex";

        public const string yIndex = "YIndex";

        /// <summary>
        /// Builds a schema that anyone can read but only the vendor id set here can write, with
        /// string, ElementId and double fields. FlowValue is declared with a length unit, so
        /// doubles must be written with a display unit, as SetSchemaEntity does in meters.
        /// </summary>
        public static Schema CreateSchema(string SchemaName, Guid guid)
        {

            SchemaBuilder schemaBuilder = new SchemaBuilder(guid);
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetVendorId("AGAC");
            schemaBuilder.AddSimpleField(groupName, typeof(string));
            schemaBuilder.AddSimpleField(spaceID, typeof(ElementId));
            schemaBuilder.AddSimpleField(typeID, typeof(ElementId));
            schemaBuilder.AddSimpleField(typeName, typeof(string));
            FieldBuilder fieldBuilder = schemaBuilder.AddSimpleField(FlowValue, typeof(double));
            fieldBuilder.SetUnitType(UnitType.UT_Length);
            schemaBuilder.SetSchemaName(SchemaName);

            Schema schema = schemaBuilder.Finish();
            return schema;
        }

        /// <summary>
        /// Returns the schema already registered under guid when there is one, so the builder runs
        /// only when none is registered.
        /// </summary>
        public static Schema CreateAccesSchema(string SchemaName, Guid guid)
        {
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                schema = CreateSchema(SchemaName, guid);
            }
            return schema;
        }

        public static void SetSchemaEntity(Element element, string schemaField, object fieldData, string schemaName = "GroupingSchemaV01", string schemaGuid = "AC2D1A6E-012E-487D-A751-B81D63F92ADC")
        {
            Schema schema = CreateAccesSchema(schemaName, new Guid(schemaGuid));

            Entity ent = new Entity(schema);

            if (schema != null)
            {
                // Reusing the element's existing entity keeps fields written by earlier calls; a
                // fresh entity would replace them all on SetEntity.
                Entity selEntity = element.GetEntity(schema);
                if (selEntity.IsValid())
                {
                    ent = selEntity;
                }
            }
            Field schemaFiled = schema.GetField(schemaField);
            if (fieldData is int)
            {
                ent.Set<int>(schemaField, (int)fieldData);
            }
            else if (fieldData is short)
            {
                ent.Set<short>(schemaField, (short)fieldData);
            }
            else if (fieldData is byte)
            {
                ent.Set<byte>(schemaField, (byte)fieldData);
            }
            else if (fieldData is double)
            {
                // The value is read as meters and converted to Revit internal units on storage.
                ent.Set<double>(schemaField, (double)fieldData, DisplayUnitType.DUT_METERS);
            }
            else if (fieldData is float)
            {
                ent.Set<float>(schemaField, (float)fieldData);
            }
            else if (fieldData is bool)
            {
                ent.Set<bool>(schemaField, (bool)fieldData);
            }
            else if (fieldData is string)
            {
                ent.Set<string>(schemaField, (string)fieldData);
            }
            else if (fieldData is Guid)
            {
                ent.Set<Guid>(schemaField, (Guid)fieldData);
            }
            else if (fieldData is ElementId)
            {
                ent.Set<ElementId>(schemaField, (ElementId)fieldData);
            }
            else if (fieldData is XYZ)
            {
                ent.Set<XYZ>(schemaField, (XYZ)fieldData);
            }
            else if (fieldData is UV)
            {
                ent.Set<UV>(schemaField, (UV)fieldData);
            }


            // A value of an unlisted type sets nothing, but the entity is still written back. Like
            // any element change, this needs an open transaction.
            element.SetEntity(ent);
        }

        /// <summary>
        /// Tags a new instance with a group name, an optional space id and its type id, then
        /// serializes x, y, binding and the manager's grid info into XML stored in the TypeName
        /// field. Each field is a separate SetSchemaEntity write. The space id is skipped when
        /// spatialElement is null, and gridInfo and exInfo stay null when there is no manager.
        /// </summary>
        public static void SetSchemaFieldsXY(FamilyInstance newFi, string xParameterName, int x, int y, Binding.GroupToGroupBinding binding, SpatialElement spatialElement, string groupName = "", IVirtualGridManager vgManager = null)
        {
            SetSchemaEntity(newFi, GroupingSchema.groupName, groupName);
            if (spatialElement != null)
            {
                SetSchemaEntity(newFi, GroupingSchema.spaceID, spatialElement.Id);
            }
            SetSchemaEntity(newFi, GroupingSchema.typeID, newFi.GetTypeId());

            VirtualGridInfo gridInfo = null;
            LockedGroupExtendInfo exInfo = null;
            if (vgManager != null)
            {
                gridInfo = vgManager.GridInfo;
                exInfo = vgManager.ExtendedInfo;
            }

            FenveRex.Extentions.InsertElements.Grouping.MepSchemaSubclass mepSchema = new Extentions.InsertElements.Grouping.MepSchemaSubclass(x, y, false, gridInfo, exInfo);
            mepSchema.binding = binding;

            string xml = FenveRex.Extentions.Utilities.Serializer.SerializeXml(mepSchema);
            SetSchemaEntity(newFi, GroupingSchema.typeName, xml);
        }
        //------------------------------------------------------------------------
        public static Schema GetSchema()
        {
            // Uses the same GUID as SetSchemaEntity's default, so it finds the schema those writes
            // register.
            Schema schema = NordeMex.ElementUtils.ExtensibleStorageUtils.SchemaUtils.GetSchema(new Guid("AC2D1A6E-012E-487D-A751-B81D63F92ADC"));
            return schema;
        }

    }
}
