/*
 * Stores a DataSet as one XML string in an extensible-storage field on a Revit document's project
 * information element. InitData or InitDataIfExists must run first: each records the schema name,
 * GUID, field and documentation and reads the stored string. It then either deserializes that
 * string or builds an empty Data set whose Main table has Code and Value columns. Callers and
 * subclasses edit _dataTable, find rows by Code through GetDataView, and call Serialize to write
 * the whole set back and regenerate the document. Each method logs and swallows its exceptions
 * rather than throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Data;
using NordeMex.ElementUtils.ExtensibleStorageUtils;
using NordeMex.Utilities.SerializationUtils;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Persistence
{
    public class ProjectInfoPersistence
    {
        #region Fields

        protected Document _document;
        /// <summary>
        /// The element that carries the storage entity; both init methods set it to
        /// document.ProjectInformation.
        /// </summary>
        protected Element _schemaElement;
        protected Schema _schema;
        protected DataSet _dataSet;
        /// <summary>
        /// The Main table of _dataSet; it is null if the stored XML had no Main table or loading
        /// failed.
        /// </summary>
        protected DataTable _dataTable;

        protected String _schemaName;
        protected Guid _schemaGuid;
        protected string _schemaFieldName;
        protected string _schemaDocumentation;

        /// <summary>
        /// Key column: rows are found by comparing this column with an element unique id or another
        /// code string.
        /// </summary>
        public static string Code_FieldName = "Code";
        public static string Value_FieldName = "Value";

        public static string Main_TableName = "Main" ;
        public static string DataSet_Name = "Data" ;

        #endregion

        /// <summary>
        /// Uses GetOrCreateSchema, so the schema is registered when absent. An empty stored string
        /// yields a new empty set. Otherwise the set comes from the XML, and _dataTable is set only
        /// when that set contains a Main table. If an exception occurs, fields assigned before it
        /// keep their new values and the rest keep their old ones.
        /// </summary>
        public void InitData(Document document,string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)
        {
            try
            {
                _schemaName = schemaName;
                _schemaGuid = schemaGuid;
                _schemaFieldName = schemaFieldName;
                _schemaDocumentation = schemaDocumentation;
                _document = document;

                _schemaElement = document.ProjectInformation;

                _schema = SchemaUtils.GetOrCreateSchema(schemaName, schemaGuid, schemaFieldName, schemaDocumentation);

                string serializedString = SchemaUtils.GetEntityValueString(_schema, _schemaElement, schemaFieldName);

                if (String.IsNullOrEmpty(serializedString))
                    {
                        _dataSet = new DataSet(DataSet_Name);
                        _dataTable = new DataTable(Main_TableName);

                        _dataTable.Columns.Add(Code_FieldName);
                        _dataTable.Columns.Add(Value_FieldName);

                        _dataSet.Tables.Add(_dataTable);
                    }
                    else
                    {
                        _dataSet = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(serializedString, typeof(DataSet)) as DataSet;
                        if (_dataSet.Tables.Contains(Main_TableName))
                            _dataTable = _dataSet.Tables[Main_TableName];
                    }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("   Init(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)  ", ex);
            }
        }
 
        /// <summary>
        /// Follows the same steps as InitData, except the schema is found with Schema.Lookup, which
        /// returns null when no schema with that GUID is registered. No schema is created here, and
        /// with a null schema Serialize later writes nothing.
        /// </summary>
        public void InitDataIfExists(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)
        {

            try
            {


                _schemaName = schemaName;
                _schemaGuid = schemaGuid;
                _schemaFieldName = schemaFieldName;
                _schemaDocumentation = schemaDocumentation;
                _document = document;

                _schemaElement = document.ProjectInformation;

                _schema = Schema.Lookup(schemaGuid);

                string serializedString = SchemaUtils.GetEntityValueString(_schema, _schemaElement, schemaFieldName);

                if (String.IsNullOrEmpty(serializedString))
                {
                    _dataSet = new DataSet(DataSet_Name);
                    _dataTable = new DataTable(Main_TableName);

                    _dataTable.Columns.Add(Code_FieldName);
                    _dataTable.Columns.Add(Value_FieldName);

                    _dataSet.Tables.Add(_dataTable);
                }
                else
                {
                    _dataSet = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(serializedString, typeof(DataSet)) as DataSet;
                    if (_dataSet.Tables.Contains(Main_TableName))
                        _dataTable = _dataSet.Tables[Main_TableName];
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("   Init(Document document, string schemaName, Guid schemaGuid, string schemaFieldName, string schemaDocumentation)  ", ex);
            }
        }


        /// <summary>
        /// Builds a view over _dataTable filtered on Code equal to CodeId.
        /// DataViewRowState.CurrentRows leaves out rows marked as deleted. Returns null if the view
        /// cannot be built.
        /// </summary>
        protected DataView GetDataView(String CodeId)
        {
            try
            {
                return new DataView(_dataTable, DataSetUtilities.GetString4RowFilter(Code_FieldName, CodeId), "", DataViewRowState.CurrentRows);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetDataView(string CodeId)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Writes the whole data set as XML into the schema field and regenerates the document;
        /// Revit allows this only inside an open transaction. When the schema, set or table is
        /// missing it writes nothing, unless forceNullSerialization is true. In that case it stores
        /// an empty string, which the init methods then treat as no data.
        /// </summary>
        public void Serialize(bool forceNullSerialization = false)
        {
            try
            {
                if (_schema != null && _dataSet != null && _dataTable != null)
                {
                    String serializedData = FenveRex.Extentions.Utilities.Serializer.SerializeXml(_dataSet);

                    SchemaUtils.SetSchemaEntity(_schema, _schemaElement, _schemaFieldName, serializedData);
                    DocumentRefreshUtils.RegenerateDocument(_document);

                }
                else if (forceNullSerialization)
                {
                    SchemaUtils.SetSchemaEntity(_schema, _schemaElement, _schemaFieldName, "");
                    DocumentRefreshUtils.RegenerateDocument(_document);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Serialize()  ", ex);
            }
        }

        public DataTable GetDataTableMain()
        {
            try
            {
                return _dataTable;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetDataTableMain()  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Deletes the element from the document and appends its unique id, read beforehand, to
        /// deletedUids. If the delete fails, the error is logged and the list is left unchanged.
        /// </summary>
        public void DeleteElement(Element element, ref List<string> deletedUids)
        {
            try
            {

                string uid = element.UniqueId;
                DocumentUtils.DeleteElement(element);
                deletedUids.Add(uid);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Marks the row for each uid as deleted and serializes the result. Only uids with exactly
        /// one current matching row are removed: for uids a and b where a matches one row and b
        /// none, one row goes. Any exception ends the work and is logged, and nothing is
        /// serialized.
        /// </summary>
        public void RefreshSerialization(List<string> deletedUids)
        {
            try
            {
                foreach (String uid in deletedUids)
                {
                    DataView dv = GetDataView(uid);
                    if (dv.Count == 1)
                        dv[0].Delete();
                }

                // AcceptChanges removes the rows marked as deleted and also commits pending
                // additions and edits, so their RowState becomes Unchanged.
                _dataTable.AcceptChanges();
                Serialize();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

    }
}
