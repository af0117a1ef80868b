/*
 * Keeps a key/value DataSet as XML text in one string field of an extensible-storage entity on the
 * project information element, so the values are saved with the document. Either Init stores the
 * document and calls SetData, which gets or creates the schema, reads the stored string and
 * deserializes it, falling back to a new DataSet with one KeyValue table. GetValue and
 * GetValueDateTime read only the in-memory copy, while SetValue edits it and then Serialize writes
 * the whole DataSet back. An Init must run before any get or set, because all of them use _dataSet
 * and _schema.
 */
using FenveRex.Extentions.MySchema;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.ExtensibleStorageUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System;
using System.Data;

namespace FenveRex.Extentions.Common
{
    public class RvtPersistence
    {
        /// <summary>
        /// Each enum name is used as a table name by GetDataView, and KeyValue is the only table
        /// that InitNewDataSet builds.
        /// </summary>
        public enum PersistenceTypes
        {
            Undefined = 0,
            KeyValue = 1,
        }

        private DataSet _dataSet;
        private UIApplication _uiApp;
        private Document _document;
        private Schema _schema;

        /// <summary>
        /// Errors from SetData are logged, not thrown, so the returned object can lack a DataSet;
        /// the getters then return null or DateTime.MinValue, and SetValue returns false.
        /// </summary>
        public static RvtPersistence Init(UIApplication uiApp)
        {
            var data = new RvtPersistence();
            data._uiApp = uiApp;
            data._document = uiApp.ActiveUIDocument.Document;

            try
            {
                data.SetData();
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" Init(UIApplication uiApp)  ", e);
            }

            return data;
        }


        /// <summary>
        /// Loads data for the given document in the same way as the static Init, logging any
        /// failure.
        /// </summary>
        public void Init(Document doc, bool useProjectUnit = false)
        {
            _document = doc;
            try
            {
                SetData();
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" Init(Document doc)  ", e);
            }
        }

        private void SetData()
        {
            Element ele = _document.ProjectInformation;
            // The field read below is looked up by the same name as the schema and holds a string.
            _schema = SchemaUtils.GetOrCreateSchema(RvtPersistenceSchemaData.SchemaName, new Element[] { ele }, UnitType.UT_Number, RvtPersistenceSchemaData.SchemaName, "RvtPersistenceSchemaData schema", typeof(string));
            DocumentRefreshUtils.RegenerateDocument(_document);
            string data = null;
            Entity entity = ele.GetEntity(_schema);
            // If reading the field fails, an entity holding an empty string is written and read
            // back, so data becomes empty text rather than staying unread.
            try
            {
                data = entity.Get<string>(_schema.GetField(RvtPersistenceSchemaData.SchemaName));
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetData()  1", e);
                Entity ent = new Entity(_schema);
                var field = _schema.GetField(RvtPersistenceSchemaData.SchemaName);
                ent.Set<string>(field, "");
                ele.SetEntity(ent);
                DocumentRefreshUtils.RegenerateDocument(_document);
                entity = ele.GetEntity(_schema);
                data = entity.Get<string>(_schema.GetField(RvtPersistenceSchemaData.SchemaName));
            }

            try
            {
                _dataSet = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(data, typeof(DataSet)) as DataSet;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetData()  2", e);
                InitNewDataSet();
            }
            // The deserializer gives null, not an exception, for empty or unreadable text (a project
            // that holds no data yet).
            if (_dataSet == null)
                InitNewDataSet();
        }

        /// <summary>
        /// Writing the new set at once stores non-empty XML, so the next load can deserialize it.
        /// </summary>
        private void InitNewDataSet()
        {
            _dataSet = new DataSet("Data");
            _dataSet.Tables.Add(InitNewKeyValue());
            Serialize();
        }

        /// <summary>
        /// Value is typed object, so any value can be stored, and CaseSensitive makes string
        /// comparisons in the table treat "A" and "a" as different keys.
        /// </summary>
        private DataTable InitNewKeyValue()
        {
            var dataTable = new DataTable("KeyValue");
            dataTable.Columns.Add("Key");
            dataTable.Columns.Add("Value", typeof(object));
            dataTable.CaseSensitive = true;
            return dataTable;
        }

        /// <summary>
        /// Each call builds a new entity holding the whole serialized DataSet and replaces the
        /// stored one, and errors are logged here without reaching the caller.
        /// </summary>
        private void Serialize()
        {
            try
            {
                Element ele = _document.ProjectInformation;
                var txt = NordeMex.Utilities.SerializationUtils.Serializer.SerializeXml(_dataSet);

                Entity entity = new Entity(_schema);
                Field field = _schema.GetField(RvtPersistenceSchemaData.SchemaName);
                entity.Set<string>(field, txt);

                ele.SetEntity(entity);

                DocumentRefreshUtils.RegenerateDocument(_document);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" Serialize()  ", e);
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when no value is found or the stored value cannot be cast to
        /// DateTime.
        /// </summary>
        public DateTime GetValueDateTime(string key, PersistenceTypes persistenceTypes)
        {
            try
            {
                var value = GetValue(key, persistenceTypes);
                if (value != null)
                {
                    return (DateTime)value;
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetValueDateTime(string key, PersistenceTypes persistenceTypes)  ", e);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// A value is returned only when exactly one row matches the key; no match, several matches
        /// or any error all give null.
        /// </summary>
        public object GetValue(string key, PersistenceTypes persistenceTypes)
        {
            try
            {
                var dataView = GetDataView(key, persistenceTypes);
                if (dataView.Count == 1)
                {
                    return dataView[0]["Value"];
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetValue(string key, PersistenceTypes persistenceTypes)  ", e);
            }
            return null;
        }

        private DataView GetDataView(string key, PersistenceTypes persistenceTypes)
        {
            string tableName = persistenceTypes.ToString();
            return DataSetUtilities.GetDataView(_dataSet.Tables[tableName], "Key", key);
        }

        /// <summary>
        /// One matching row is updated, and with no match a row is added, for example key "A" with
        /// value 5 becomes a new row; with several matches no row changes, yet the set is still
        /// written and true is returned.
        /// </summary>
        public bool SetValue(string key, PersistenceTypes persistenceTypes, object value)
        {
            try
            {
                var dataView = GetDataView(key, persistenceTypes);
                if (dataView.Count == 1)
                {
                    dataView[0]["Value"] = value;
                }
                else if (dataView.Count == 0)
                {
                    var row = dataView.Table.NewRow();
                    row["Key"] = key;
                    row["Value"] = value;
                    dataView.Table.Rows.Add(row);
                }

                Serialize();
                return true;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetValue(string key, PersistenceTypes persistenceTypes, object value)  ", e);
            }

            return false;
        }
    }
}
