/*
 * Keeps per-damper records for a Revit document in a DataTable that the base class loads from, and
 * saves to, a string in extensible storage on the project information element. Init loads that
 * table under the fire damper schema, adds a DamperInfo column that holds each record as XML, and
 * gathers information about linked documents. Rows are keyed by the Code column, which holds a
 * damper's unique id. Lookups scan the rows and deserialize the XML, treating blank or unreadable
 * entries as absent. Changes stay in memory until the inherited Serialize writes the whole data
 * set back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using System.Data;
using NordeMex.Utilities.SerializationUtils;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB.ExtensibleStorage;

using Autodesk.Revit.DB.Mechanical;

using NordeMex.ElementUtils;
using NordeMex.ElementExtentions;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils.ExtensibleStorageUtils;
using FenveRex.Extentions.Common.Persistence;

namespace FenveRex.Extentions.Common.Openings
{
    public class DampersProjectInfoPersistence: ProjectInfoPersistence
    {
        #region Schema Persistence
        /// <summary>
        /// These four values identify the storage schema and are passed together to InitData and
        /// GetOrCreateSchema. Changing the GUID or field name makes the code read a different
        /// schema, so data saved under the old values is not loaded.
        /// </summary>
        public static string FireDamper_SchemaName = "CutOpeningFireDamperDataSchema";
        public static string FireDamper_FieldName = "CutOpeningFireDamperDataField";
        public static string FireDamper_Documentation = "Schema for inserted fire dampers and assotia";
        public static Guid FireDamper_Persistance_GUID = new Guid("E2D20935-D4C0-429F-BD52-5D73AA1EA4A9");

        /// <summary>
        /// This extra column sits beside the base table's Code and Value columns and holds the XML
        /// of one DamperInfo per row.
        /// </summary>
        private static string DamperInfo_FieldName = "DamperInfo";

        #endregion

        /// <summary>
        /// Init fills this from the link instances in the document; it stays null on instances made
        /// by the failure fallback.
        /// </summary>
        public List<DocumentInfo> LinkedDocumentInformationData;

        /// <summary>
        /// Returns a loaded instance. If any step throws, it returns a fresh empty instance when
        /// initNewOnFailure is true and null otherwise. That fresh instance has no schema or table,
        /// so its Serialize writes nothing unless forced.
        /// </summary>
        public static DampersProjectInfoPersistence Init(Document document, bool initNewOnFailure)
        {
            try
            {
                DampersProjectInfoPersistence persistence = new DampersProjectInfoPersistence();
                persistence.InitData(document, FireDamper_SchemaName, FireDamper_Persistance_GUID, FireDamper_FieldName, FireDamper_Documentation);

                // Stored data sets without this column get it here, so SetDamperInfo can add
                // three-value rows. If the stored data had no Main table, _dataTable is null at
                // this point and the exception sends control to the fallback below.
                if (!persistence._dataTable.Columns.Contains(DamperInfo_FieldName))
                    persistence._dataTable.Columns.Add(DamperInfo_FieldName, typeof(string));


                Autodesk.Revit.DB.FilteredElementCollector desinationLinksCollector = new FilteredElementCollector(document);
                // Collects placed link instances (category RvtLinks, class Instance) so the linked
                // documents they load can be resolved.
                IList<Element> linksInDestinationDocument = desinationLinksCollector.OfCategory(BuiltInCategory.OST_RvtLinks).OfClass(typeof(Instance)).ToElements();
                persistence.LinkedDocumentInformationData = DocumentInfo.GetLinkedDocumentsInformation(document, DocumentUtils.GetLinkedDocumentsFromLinkElements(linksInDestinationDocument, document));


                return persistence;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            if (initNewOnFailure)
                return new DampersProjectInfoPersistence();
            else return null;
        }
        /// <summary>
        /// Loads data only when the project information already holds a non-blank value in the
        /// damper field, so no empty store is created for a document without one. Returns null when
        /// nothing is stored or on any error. GetOrCreateSchema still registers the schema if it is
        /// missing.
        /// </summary>
        public static DampersProjectInfoPersistence InitIfExists(Document document)
        {
            try
            {
                Schema schema = SchemaUtils.GetOrCreateSchema(FireDamper_SchemaName, FireDamper_Persistance_GUID, FireDamper_FieldName, FireDamper_Documentation);
                if (schema != null && !String.IsNullOrWhiteSpace(SchemaUtils.GetEntityValueString(schema, document.ProjectInformation, FireDamper_FieldName)))
                    return DampersProjectInfoPersistence.Init(document, false);

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Stores damperInfo as XML against damperUID in memory only, and nothing reaches the
        /// document until Serialize runs. Does nothing if the table is missing or the filtered view
        /// cannot be built.
        /// </summary>
        public void SetDamperInfo(string damperUID, DamperInfo damperInfo)
        {
            if (_dataTable == null)
                return;

            DataView dv = this.GetDataView(damperUID);

            if (dv == null)
                return;

            if (dv.Count == 0)
            {
                // Row values follow the column order Code, Value, DamperInfo, so the Value column
                // gets an empty string.
                _dataTable.Rows.Add(damperUID, "", FenveRex.Extentions.Utilities.Serializer.SerializeXml(damperInfo));
                return;
            }

            // With two or more matching rows, nothing is updated.
            if (dv.Count == 1)
                dv[0][DamperInfo_FieldName] = FenveRex.Extentions.Utilities.Serializer.SerializeXml(damperInfo);
        }

        /// <summary>
        /// Scans the rows in order and returns the record of the first row whose Code equals
        /// damperUID. Returns null when no row matches, when that row's cell is blank, or when its
        /// XML cannot be read.
        /// </summary>
        public DamperInfo GetDamperInfo(String damperUID)
        {
            DataTable dt = GetDataTableMain();

            foreach (DataRow datarow in dt.Rows)
            {
                if (datarow[Code_FieldName].ToString() == damperUID)
                {
                    DamperInfo damperInfo = null;
                    try
                    {
                        if (!String.IsNullOrWhiteSpace(datarow[DamperInfo_FieldName].ToString()))
                            damperInfo = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(datarow[DamperInfo_FieldName].ToString(), typeof(DamperInfo)) as DamperInfo;
                    }
                    catch { }

                    return damperInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first record, in row order, whose damperID equals openingID. Records with
        /// damperID -1 never match, so passing -1 returns null. A row with unreadable XML is
        /// skipped rather than ending the scan.
        /// </summary>
        public DamperInfo GetDamperInfo(int openingID)
        {
            DataTable dt = GetDataTableMain();
            if (dt != null)
            {
                try
                {
                    foreach (DataRow datarow in dt.Rows)
                    {

                        DamperInfo damperInfo = null;

                        try
                        {
                            if (!String.IsNullOrWhiteSpace(datarow[DamperInfo_FieldName].ToString()))
                                damperInfo = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(datarow[DamperInfo_FieldName].ToString(), typeof(DamperInfo)) as DamperInfo;
                        }
                        catch { }

                        if (damperInfo != null)
                        {
                            int id = damperInfo.damperID;

                            if (id != -1 && id == openingID)
                                return damperInfo;
                        }
                    }
                }

                catch { }
            }

            return null;
        }

        /// <summary>
        /// Always returns a list, which is empty when there is no table. Rows with blank or
        /// unreadable XML are left out.
        /// </summary>
        public List<DamperInfo> GetAllDamperInfo()
        {
            DataTable dt = GetDataTableMain();
            List<DamperInfo> damperInfos = new List<DamperInfo>();
            if (dt != null)
            {
                try
                {
                    foreach (DataRow datarow in dt.Rows)
                    {
                        DamperInfo damperInfo = null;

                        try
                        {
                            if (!String.IsNullOrWhiteSpace(datarow[DamperInfo_FieldName].ToString()))
                                damperInfo = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(datarow[DamperInfo_FieldName].ToString(), typeof(DamperInfo)) as DamperInfo;
                        }
                        catch { }

                        if (damperInfo != null)
                            damperInfos.Add(damperInfo);
                    }
                }
                catch { }
            }

            return damperInfos;
        }

        /// <summary>
        /// Hides the base DeleteElement with the same steps. The unique id is read before deletion
        /// and is added to deletedUids only if the delete does not throw. Because it uses new
        /// rather than override, a call through a ProjectInfoPersistence reference runs the base
        /// version.
        /// </summary>
        public new void DeleteElement(Element damper, ref List<string> deletedUids)
        {
            try
            {
                string uid = damper.UniqueId;
                DocumentUtils.DeleteElement(damper);
                deletedUids.Add(uid);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }        
        
        /// <summary>
        /// Removes the first row whose Code equals damperInfo.damperUID from the in-memory table.
        /// Call Serialize afterwards to persist the change.
        /// </summary>
        public void RemoveDamperInfo(DamperInfo damperInfo)
        {
            DataTable dt = GetDataTableMain();
            if (dt != null)
            {
                foreach (DataRow datarow in dt.Rows)
                {
                    try
                    {
                        if (datarow[Code_FieldName].ToString() == damperInfo.damperUID)
                        {
                            dt.Rows.Remove(datarow);
                            // Rows.Remove changes the collection being enumerated, so the loop has
                            // to stop here or the next iteration would throw.
                            break;
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
