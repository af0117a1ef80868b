/*
 * Stores placement-grid data on Revit elements through Extensible Storage. CreateAccesSchema looks
 * up a schema by GUID and builds one with six string fields only when none is found.
 * SetSchemaEntity uses that schema to reuse or create an element's entity, write one field, and
 * save the entity back. SetSchemaFieldsSubComponents calls SetSchemaEntity once per value, turning
 * objects into XML strings first. GetSchema fetches by the same GUID that SetSchemaEntity uses by
 * default, and LockedGroupExtendInfo is the lock flag that gets serialized into the extend-info
 * field.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using NordeMex.ElementUtils.ExtensibleStorageUtils;

namespace FenveRex.Extentions.InsertElements.VirtualGrid.Schemas
{

    public class VGridSchema
    {
        #region Fields

        /// <summary>
        /// Field names shared by CreateSchema and the writers. Every field is created as a string,
        /// so structured data has to be stored as serialized text.
        /// </summary>
        public const string groupName = "GroupName";
        public const string groupID = "GroupID";
        public const string gridInfo = "GridInfo";
        public const string elementInfo = "ElementInfo";
        public const string spaceInfo = "SpaceInfo";
        public const string extendInfo = "ExtendInfo";
        #endregion Fields

        #region Methods

        public static Schema CreateSchema(string SchemaName, Guid guid)
        {
            SchemaBuilder sb = new SchemaBuilder(guid);
            sb.SetReadAccessLevel(AccessLevel.Public);
            // Anyone may read the data, but writes are limited to add-ins whose vendor id matches
            // the one set next.
            sb.SetWriteAccessLevel(AccessLevel.Vendor);
            sb.SetVendorId("NORSATIA");

            sb.AddSimpleField(groupName, typeof(string));
            sb.AddSimpleField(groupID, typeof(string));
            sb.AddSimpleField(gridInfo, typeof(string));
            sb.AddSimpleField(elementInfo, typeof(string));
            sb.AddSimpleField(spaceInfo, typeof(string));
            sb.AddSimpleField(extendInfo, typeof(string));

            sb.SetSchemaName(SchemaName);                                 // スキーマの名前.

            Schema schema = sb.Finish();
            return schema;
        }

        public static Schema CreateAccesSchema(string SchemaName, Guid guid)
        {
            // A schema already found for this GUID is reused, so CreateSchema runs only when the
            // lookup returns null.
            Schema schema = Schema.Lookup(guid);
            if (schema == null)
            {
                schema = CreateSchema(SchemaName, guid);
            }
            return schema;
        }

        public static void SetSchemaEntity(Autodesk.Revit.DB.Element element, string schemaField, object fieldData, string schemaName = "PalcementGrid", string schemaGuid = "580F22B8-8B8D-4C39-B7D4-88547D14CA57")
        {
            //SchemaName(英数字,スペース'_'以外の記号等は１つでも含まれていたら例外発生)
            Schema schema = CreateAccesSchema(schemaName, new Guid(schemaGuid));
            // This blank entity is only the fallback. When the element already holds a valid
            // entity for this schema, that entity replaces it. Otherwise SetEntity would overwrite
            // the whole stored entity and lose fields written by earlier calls.
            Entity entity = new Entity(schema);
            //already exists? Overwite that
            if (schema != null)
            {
                //retrieve the entity from the element
                Entity ent = element.GetEntity(schema);
                if (ent.IsValid())
                {
                    entity = ent;
                }
            }

            Field field = schema.GetField(schemaField);
            // Picks the typed Entity.Set overload from the runtime type. A value of any unlisted
            // type matches no branch, and the entity is saved without that field. Because
            // CreateSchema makes every field a string, string values are the ones that fit fields
            // built by this class.
            if (fieldData is Int32)
            {
                entity.Set(schemaField, (Int32)fieldData);
            }
            else if (fieldData is Int16)
            {
                entity.Set(schemaField, (Int16)fieldData);
            }
            else if (fieldData is Byte)
            {
                entity.Set(schemaField, (Byte)fieldData);
            }
            else if (fieldData is Double)
            {
                entity.Set(schemaField, (Double)fieldData, Autodesk.Revit.DB.DisplayUnitType.DUT_METERS);
            }
            else if (fieldData is Single)
            {
                entity.Set(schemaField, (Single)fieldData);
            }
            else if (fieldData is Boolean)
            {
                entity.Set(schemaField, (Boolean)fieldData);
            }
            else if (fieldData is String)
            {
                entity.Set(schemaField, (String)fieldData);
            }
            else if (fieldData is Guid)
            {
                entity.Set(schemaField, (Guid)fieldData);
            }
            else if (fieldData is Autodesk.Revit.DB.ElementId)
            {
                entity.Set(schemaField, (Autodesk.Revit.DB.ElementId)fieldData);
            }
            else if (fieldData is Autodesk.Revit.DB.XYZ)
            {
                entity.Set(schemaField, (Autodesk.Revit.DB.XYZ)fieldData);
            }
            else if (fieldData is Autodesk.Revit.DB.UV)
            {
                entity.Set(schemaField, (Autodesk.Revit.DB.UV)fieldData);
            }

            // Writing the entity changes the document, so callers need an open Revit transaction.
            element.SetEntity(entity);
        }

        public static void SetSchemaFieldsSubComponents(Autodesk.Revit.DB.FamilyInstance newFi, string groupId, int x, int y, string xmlGridInfo, Autodesk.Revit.DB.SpatialElement spatialElement, FenveRex.Extentions.InsertElements.VirtualGrid.Binding.GroupToGroupBinding binding, LockedGroupExtendInfo extendInfoObj)
        {
            // Each call below reloads the element's current entity, so the separate writes add up
            // rather than replacing one another.
            SetSchemaEntity(newFi, groupID, groupId);
            // The space field is written only when a spatial element is given; otherwise any
            // stored value stays as it was.
            if (spatialElement != null)
            {
                SetSchemaEntity(newFi, spaceInfo, spatialElement.UniqueId);
            }
            SetSchemaEntity(newFi, gridInfo, xmlGridInfo);
            // Only the x and y grid indices go into this object, plus the binding set next. Its
            // grid-info and extend-info arguments are null because those values are stored in
            // their own fields.
            Grouping.MepSchemaSubclass schemaClass = new Grouping.MepSchemaSubclass(x, y, false, (VirtualGridInfo)null, (LockedGroupExtendInfo)null);
            schemaClass.binding = binding;
            #region xml化して登録(MEPのみ)
            string xmlMep = Utilities.Serializer.SerializeXml(schemaClass);
            SetSchemaEntity(newFi, elementInfo, xmlMep);
            #endregion
            // A null extendInfoObj leaves the extend-info field untouched.
            if (extendInfoObj != null)
            {
                string xmlExtendInfo = Utilities.Serializer.SerializeXml(extendInfoObj);
                SetSchemaEntity(newFi, extendInfo, xmlExtendInfo);
            }
        }

        /// <summary>
        /// Uses the same GUID literal as SetSchemaEntity's default, so it finds the schema that
        /// method creates or reuses.
        /// </summary>
        public static Schema GetSchema()
        {
            Schema schema = SchemaUtils.GetSchema(new Guid("580F22B8-8B8D-4C39-B7D4-88547D14CA57"));
            return schema;
        }

        #endregion Methods
    }

    /// <summary>
    /// Holds whether a group is locked. Its XML form is what goes into the extend-info field.
    /// </summary>
    public class LockedGroupExtendInfo
    {
        #region Fields

        private bool _groupLocked;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// The parameterless constructor leaves GroupLocked false.
        /// </summary>
        public LockedGroupExtendInfo()
        {
        }

        public LockedGroupExtendInfo(bool lockGroup)
        {
            this._groupLocked = lockGroup;
        }

        #endregion Constructors

        #region Properties

        public bool GroupLocked
        {
            get { return _groupLocked; }
            set { _groupLocked = value; }
        }

        #endregion Properties
    }
}
