using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common.Persistence;

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// Window opening store in the project information: rows keyed by the opening's UniqueId in Code, with an
    /// XML-serialized OpeningInfo in the OpeningInfo column (as DampersProjectInfoPersistence keeps the dampers).
    /// </summary>
    public class OpeningsProjectInfoPersistence : ProjectInfoPersistence
    {
        #region Schema Persistence
        public static string Openings_SchemaName = "WindowOpeningsDataSchema";
        public static string Openings_FieldName = "WindowOpeningsDataField";
        public static string Openings_Documentation = "Schema for openings inserted for windows and doors";
        public static Guid Openings_Persistance_GUID = new Guid("6F1C2B7A-3D54-4E8B-9A0F-2C7D5E91B4A3");

        private static string OpeningInfo_FieldName = "OpeningInfo";
        #endregion

        /// <summary>
        /// Loads or creates the openings table. On failure it returns an empty instance or null, depending on
        /// initNewOnFailure.
        /// </summary>
        public static OpeningsProjectInfoPersistence Init(Document document, bool initNewOnFailure)
        {
            try
            {
                OpeningsProjectInfoPersistence persistence = new OpeningsProjectInfoPersistence();
                persistence.InitData(document, Openings_SchemaName, Openings_Persistance_GUID, Openings_FieldName, Openings_Documentation);
                if (!persistence._dataTable.Columns.Contains(OpeningInfo_FieldName))
                    persistence._dataTable.Columns.Add(OpeningInfo_FieldName, typeof(string));
                return persistence;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" OpeningsProjectInfoPersistence.Init ", ex);
            }
            if (initNewOnFailure)
                return new OpeningsProjectInfoPersistence();
            return null;
        }

        /// <summary>
        /// Adds a row when the UID is new, or replaces the info of the row that holds it. Changes stay in memory
        /// until Serialize is called.
        /// </summary>
        public void SetOpeningInfo(string openingUID, OpeningInfo openingInfo)
        {
            if (_dataTable == null)
                return;
            DataView dv = this.GetDataView(openingUID);
            if (dv == null)
                return;
            string xml = FenveRex.Extentions.Utilities.Serializer.SerializeXml(openingInfo);
            if (dv.Count == 0)
                _dataTable.Rows.Add(openingUID, "", xml);
            else
                dv[0][OpeningInfo_FieldName] = xml;
        }

        /// <summary>
        /// Removes the row of the opening (by its openingUID); nothing is saved until Serialize is called.
        /// </summary>
        public void RemoveOpeningInfo(OpeningInfo openingInfo)
        {
            if (_dataTable == null || openingInfo == null)
                return;
            foreach (DataRow datarow in _dataTable.Rows)
            {
                if (datarow[Code_FieldName].ToString() == openingInfo.openingUID)
                {
                    _dataTable.Rows.Remove(datarow);
                    break;
                }
            }
        }

        /// <summary>
        /// Every stored opening; rows with blank or unreadable info are left out.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo()
        {
            List<OpeningInfo> openingInfos = new List<OpeningInfo>();
            if (_dataTable == null)
                return openingInfos;
            foreach (DataRow datarow in _dataTable.Rows)
            {
                try
                {
                    string xml = datarow[OpeningInfo_FieldName].ToString();
                    if (!String.IsNullOrWhiteSpace(xml))
                    {
                        OpeningInfo info = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(xml, typeof(OpeningInfo)) as OpeningInfo;
                        if (info != null)
                            openingInfos.Add(info);
                    }
                }
                catch { }
            }
            return openingInfos;
        }

        /// <summary>
        /// The openings made for windows of the given linked models (placed by their link instances).
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo(List<DocumentInfo> linkedDocumentInformationData)
        {
            HashSet<string> instances = new HashSet<string>(linkedDocumentInformationData
                .Where(x => x.instance != null).Select(x => x.instance.UniqueId));
            return GetAllOpeningInfo().Where(x => x.linkInstanceUID != null && instances.Contains(x.linkInstanceUID)).ToList();
        }

        /// <summary>
        /// The openings made for the given windows and doors.
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfo(List<Element> windows)
        {
            HashSet<string> uids = new HashSet<string>(windows.Select(x => x.UniqueId));
            return GetAllOpeningInfo().Where(x => uids.Contains(x.formOpeningFromUID)).ToList();
        }

        /// <summary>
        /// The openings made for windows of the current model (no link instance).
        /// </summary>
        public List<OpeningInfo> GetAllOpeningInfoWithLocalWindow()
        {
            return GetAllOpeningInfo().Where(x => x.linkInstanceUID == "-1").ToList();
        }

        /// <summary>
        /// Resolves the elements of the stored info: the wall it cuts, the window or door it is made for (in the
        /// linked model that the link instance places, or in the current model), the opening, and the link
        /// instance (null for a window of the current model). Any of them may come back null.
        /// </summary>
        public void GetElements(OpeningInfo info, out Element wall, out Element window, out Element opening, out Instance linkInstance)
        {
            wall = null;
            GetElements(info, out window, out opening, out linkInstance);
            if (info != null && !String.IsNullOrWhiteSpace(info.openingCutsUID))
                wall = CollectorUtils.GetElement(_document, info.openingCutsUID);
        }

        public void GetElements(OpeningInfo info, out Element window, out Element opening, out Instance linkInstance)
        {
            window = null;
            opening = null;
            linkInstance = null;
            if (info == null || _document == null)
                return;
            try
            {
                if (!String.IsNullOrWhiteSpace(info.openingUID))
                    opening = CollectorUtils.GetElement(_document, info.openingUID);
                Document windowDocument = _document;
                if (!String.IsNullOrWhiteSpace(info.linkInstanceUID) && info.linkInstanceUID != "-1")
                {
                    linkInstance = CollectorUtils.GetElement(_document, info.linkInstanceUID) as Instance;
                    windowDocument = linkInstance != null ? DocumentInfo.GetLinkedDocument(linkInstance) : null;
                }
                if (windowDocument != null && !String.IsNullOrWhiteSpace(info.formOpeningFromUID))
                    window = CollectorUtils.GetElement(windowDocument, info.formOpeningFromUID);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" OpeningsProjectInfoPersistence.GetElements ", ex);
            }
        }
    }
}
