/*
 * Holds the element-type mappings that a project keeps in its Project Information storage.
 * MappingElementInfo is a flat copy of an ElementInfoCS, built by the Create methods and grouped
 * in MappingInfo. MappingProjectInfoPersistance turns a MappingInfo into XML, keeps it in the row
 * of its data table keyed by CodeID, and reads it back from there. InitIfExists opens that storage
 * only when the project already holds a value.
 */
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using System;
using System.Collections.Generic;
using System.Data;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils.ExtensibleStorageUtils;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.MappingUtilities.Persistance
{
    /// <summary>
    /// Root object passed to SerializeXml and expected back from DeserializeXml.
    /// </summary>
    public class MappingInfo
    {
        public List<MappingElementInfo> MappingElementsInfo;
        public MappingInfo() { }
        public MappingInfo(List<MappingElementInfo> mappingElementsInfo)
        {
            this.MappingElementsInfo = mappingElementsInfo;
        }
    }

    /// <summary>
    /// Copy of an element's identity and type names, with room for the column it is mapped under
    /// and the records it maps to.
    /// </summary>
    public class MappingElementInfo
    {
        public int Id;
        public string UniqueId;
        public string Document;
        public string FullId;
        public string FamilyTypeName;
        /// <summary>
        /// Example: Family "Duct" and Type "Standard" give "Duct : Standard"; a null part shows as
        /// empty text.
        /// </summary>
        public string FamilyAndType
        {
            get
            {
               return this.Family + " : " + this.Type;
            }
        }
        public string Category;
        public string Family;
        public string Type;
        public int connectorProfileType;
        public string MappingColumnName;
        public List<MappingElementInfo> mappedTo;
        public MappingElementInfo MappingElementInfoObject
        {
            get
            {
                return this;
            }
        }
        public MappingElementInfo() { }

        /// <summary>
        /// Two records are equal when Id, UniqueId, FamilyTypeName, Category, Family and Type all
        /// match. Document, FullId, profile type, column name and mappedTo are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool retval = false;
            MappingElementInfo mappingElementInfo = obj as MappingElementInfo;
            if (mappingElementInfo != null)
                if (this.Id == mappingElementInfo.Id
                    && this.UniqueId == mappingElementInfo.UniqueId
                    && this.FamilyTypeName == mappingElementInfo.FamilyTypeName
                    && this.Category == mappingElementInfo.Category
                    && this.Family == mappingElementInfo.Family
                    && this.Type == mappingElementInfo.Type)
                { retval = true; }
            return retval;
        }

        /// <summary>
        /// Compares against a live ElementInfoCS on the same fields as Equals, except UniqueId,
        /// which is not compared here.
        /// </summary>
        public bool isEquals(ElementInfoCS other)
        {
            bool retval = false;
            if (other != null)
                if (this.Id == other.Id
                    && this.FamilyTypeName == other.FamilyTypeName
                    && this.Category == other.Category
                    && this.Family == other.Family
                    && this.Type == other.Type)
                { retval = true; }
            return retval;
        }

        /// <summary>
        /// Returns null when the input or its Element is null. UniqueId is read from the element
        /// itself, and the profile type is stored as its integer value.
        /// </summary>
        public static MappingElementInfo CreateMappingElementInfo(ElementInfoCS elementInfoCS)
        {
            MappingElementInfo mappingElementInfoNew = null;
            if (elementInfoCS != null)
                if (elementInfoCS.Element != null)
                {
                    mappingElementInfoNew = new MappingElementInfo();
                    mappingElementInfoNew.Id = elementInfoCS.Id;
                    mappingElementInfoNew.UniqueId = elementInfoCS.Element.UniqueId;
                    mappingElementInfoNew.Document = elementInfoCS.Document;
                    mappingElementInfoNew.FullId = elementInfoCS.FullId;
                    mappingElementInfoNew.FamilyTypeName = elementInfoCS.FamilyTypeName;
                    mappingElementInfoNew.Category = elementInfoCS.Category;
                    mappingElementInfoNew.Family = elementInfoCS.Family;
                    mappingElementInfoNew.Type = elementInfoCS.Type;
                    mappingElementInfoNew.connectorProfileType = (int)elementInfoCS.connectorProfileType;
                }
            return mappingElementInfoNew;
        }


        /// <summary>
        /// Null or empty input gives null, not an empty list. Null entries and entries without an
        /// Element are skipped, so a list made only of those gives an empty list.
        /// </summary>
        public static List<MappingElementInfo> CreateMappingElementsInfo(List<ElementInfoCS> elementsInfoCS)
        {
            MappingElementInfo mappingElementInfoNew;
            List<MappingElementInfo> elementsInfo = null;
            if (elementsInfoCS != null && elementsInfoCS.Count > 0)
            {
                elementsInfo = new List<MappingElementInfo>();
                foreach (ElementInfoCS elementInfoCS in elementsInfoCS)
                {
                    if (elementInfoCS != null && elementInfoCS.Element != null)
                    {
                        mappingElementInfoNew = CreateMappingElementInfo(elementInfoCS);
                        if (mappingElementInfoNew != null)
                        {
                            elementsInfo.Add(mappingElementInfoNew);
                        }
                    }
                }
            }
            return elementsInfo;
        }

    }

    /// <summary>
    /// Project-level storage for MappingInfo, built on ProjectInfoPersistence. Its schema names,
    /// GUID and CodeID default to the same values MappingManager hands to the dialog.
    /// </summary>
    public class MappingProjectInfoPersistance : FenveRex.Extentions.Common.Persistence.ProjectInfoPersistence
    {

        public string Mapping_SchemaName = "CutOpeningMappingDataSchema";
        public string Mapping_FieldName = "CutOpeningMappingDataField";
        public string Mapping_Documentation = "Schema for CutOpening element types mapping";

        public System.Guid Mapping_Persistance_GUID = new System.Guid("A490E546-E9B4-4E22-98D1-7A069B7724C8");
        public string CodeID = "E2D22849-8F60-47E6-906F-A97E8921A74A";

        /// <summary>
        /// Creates an instance and calls InitData, which takes the GUID before the field name,
        /// unlike this method's parameter order. Any exception gives null.
        /// </summary>
        public static MappingProjectInfoPersistance InitPersistance(Document document,
            string Mapping_SchemaName,
            string Mapping_FieldName,
            string Mapping_Documentation,
            System.Guid Mapping_Persistance_GUID)
        {
            MappingProjectInfoPersistance save = null;
            try
            {
                save = new MappingProjectInfoPersistance();
                save.InitData(document, Mapping_SchemaName, Mapping_Persistance_GUID, Mapping_FieldName, Mapping_Documentation);


                return save;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns an initialized instance only when the project information already holds a
        /// non-blank value for the field; otherwise it returns null. The check uses
        /// GetOrCreateSchema, so the schema is registered even when nothing is stored yet.
        /// Exceptions are logged.
        /// </summary>
        public static MappingProjectInfoPersistance InitIfExists(Document document,
            string Mapping_SchemaName,
            string Mapping_FieldName,
            string Mapping_Documentation,
            System.Guid Mapping_Persistance_GUID)
        {
            Schema schema = null;
            try
            {
                schema = SchemaUtils.GetOrCreateSchema(Mapping_SchemaName, Mapping_Persistance_GUID, Mapping_FieldName, Mapping_Documentation);
                if (schema != null)
                {
                    if (!string.IsNullOrWhiteSpace(SchemaUtils.GetEntityValueString(schema, document.ProjectInformation, Mapping_FieldName)))
                    {
                        return MappingProjectInfoPersistance.InitPersistance(document,
                            Mapping_SchemaName,
                            Mapping_FieldName, Mapping_Documentation,
                            Mapping_Persistance_GUID);
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Writes the serialized mapping into the table row keyed by CodeID. It adds the row when
        /// none exists and overwrites its value when exactly one exists. It does nothing when the
        /// table or view is missing or when more than one row matches. Only the table is changed
        /// here.
        /// </summary>
        public void SetOpeningInfo(MappingInfo mappingInfo)
        {
            if (_dataTable == null)
            {
                return;
            }

            DataView dataView = GetDataView(CodeID);
            if (dataView == null)
            {
                return;
            }

            if (dataView.Count == 0)
            {
                _dataTable.Rows.Add(CodeID, Serializer.SerializeXml(mappingInfo));
            }
            else if (dataView.Count == 1)
            {
                dataView[0][Value_FieldName] = Serializer.SerializeXml(mappingInfo);
            }
        }

        /// <summary>
        /// Deserializes the first row whose code equals CodeID. A blank value or a failed
        /// deserialization gives null, and so does having no matching row.
        /// </summary>
        public MappingInfo GetMappingInfo()
        {
            DataTable dt = GetDataTableMain();
            foreach (DataRow main in dt.Rows)
            {
                if (main[Code_FieldName].ToString() == CodeID)
                {
                    MappingInfo mappingInfo = null;
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(main[Value_FieldName].ToString()))
                        {
                            mappingInfo = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(main[Value_FieldName].ToString(), typeof(MappingInfo)) as MappingInfo;
                        }
                    }
                    catch
                    {
                    }
                    return mappingInfo;
                }
            }
            return null;
        }

    }
}
