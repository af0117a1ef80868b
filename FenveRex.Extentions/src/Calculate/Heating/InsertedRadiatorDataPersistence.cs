/*
 * Stores one row per radiator in the storage handled by ProjectInfoPersistence under the
 * InsertedRadiatorData1 schema. Each row links the radiator's UniqueId to a window's UniqueId and,
 * when the window sits in a linked model, to the UniqueId of that link instance. Init loads the
 * table and makes sure the window column exists, and AddInsertedRadiatorData appends rows. The
 * GetData overloads resolve a row back into live elements, looking the window up in the linked
 * document when the row names a link instance. CorrectRadiatorsPositions walks the rows, drops or
 * deletes entries whose elements are gone, moves each unlocked radiator to the room-boundary point
 * nearest its window, then regenerates the document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FenveRex.Extentions.Common.Persistence;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.Calculate.Heating
{
    /// <summary>
    /// Rows hold the radiator, link instance and window UniqueIds in that column order;
    /// InsertedRadiatorDataPersistence2 builds on the same table and adds a rule-parameter column.
    /// </summary>
    public class InsertedRadiatorDataPersistence : ProjectInfoPersistence
    {
        /// <summary>
        /// Linked-model entries used to map a window or instance to its document and link instance;
        /// every GetData and positioning method passes this to DocumentInfo.GetLinkedDocument, so
        /// it must be set before those calls.
        /// </summary>
        public List<DocumentInfo> LinkedDocumentInformationData;

        /// <summary>
        /// Returns a loaded instance; on any exception the error is logged and the method returns
        /// an empty new instance when initNewOnFailure is true, or null otherwise, and that empty
        /// instance has never gone through InitData.
        /// </summary>
        public static InsertedRadiatorDataPersistence Init(Document document, List<DocumentInfo> linkedDocumentInformationData, bool initNewOnFailure)
        {
            try
            {
                InsertedRadiatorDataPersistence result = new InsertedRadiatorDataPersistence();
                result.InitData(document, RadiatorParameters.InsertedRadiatorData1_SchemaName, new Guid(RadiatorParameters.InsertedRadiatorData1_GUID), RadiatorParameters.InsertedRadiatorData1_FieldName, RadiatorParameters.InsertedRadiatorData1_Documentation);
                // A stored table without the window column gets it here, so the three-value
                // Rows.Add and the GetData lookups always find it.
                if (!result._dataTable.Columns.Contains(_linkedElement_FieldName))
                {
                    result._dataTable.Columns.Add(_linkedElement_FieldName);
                }

                result.LinkedDocumentInformationData = linkedDocumentInformationData;

                return result;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Init(Document document, List<LinkedDocInfo> linkedDocumentInformationData, bool initNewOnFailure)  ", ex);
            }

            if (initNewOnFailure)
            {
                return new InsertedRadiatorDataPersistence();
            }
            return null;
        }

        /// <summary>
        /// Convenience overload for callers that do not need the created row.
        /// </summary>
        public void AddInsertedRadiatorData(Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            DataRow dataRow = null;
            AddInsertedRadiatorData(ref dataRow, radiator, window, serialize, ruleParametersSet_Serialized);
        }

        /// <summary>
        /// Adds a row only when the radiator has none yet; for a radiator already stored the
        /// existing row is left unchanged and dataRow stays as passed in. Exceptions are logged,
        /// not thrown.
        /// </summary>
        public virtual void AddInsertedRadiatorData(ref DataRow dataRow, Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            try
            {
                if (_dataTable == null)
                {
                    return;
                }

                // Stays null when the window belongs to the host document, which later makes
                // GetData search for the window in the host document.
                string Uid_Instance = null;
                var documentInfo = DocumentInfo.GetLinkedDocument(LinkedDocumentInformationData, window);
                if (documentInfo?.instance != null)
                {
                    Uid_Instance = documentInfo.instance.UniqueId;
                }

                var dataView = GetDataView(radiator.UniqueId);
                if (dataView == null)
                {
                    return;
                }

                if (dataView.Count == 0)
                {
                    // Values are positional: GetData reads them back by Code_FieldName,
                    // Value_FieldName and the window column, so the table's first three columns
                    // must be in that order.
                    dataRow = _dataTable.Rows.Add(radiator.UniqueId, Uid_Instance, window.UniqueId);
                }

                // Runs whether or not a row was added above.
                if (serialize)
                {
                    Serialize(false);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Radiator and link instance are searched in the host document; the window is searched in
        /// the linked document that DocumentInfo maps to that instance, or in the host document
        /// when no entry matches.
        /// </summary>
        public void GetData(DataRow dr, out Element radiator, out Instance instance, out Element window)
        {
            radiator = CollectorUtils.GetElement(_document, dr[Code_FieldName].ToString());
            instance = CollectorUtils.GetElement(_document, dr[Value_FieldName].ToString()) as Instance;

            var windowDocument = _document;
            string uid_Instance = null;
            if (instance != null)
            {
                uid_Instance = instance.UniqueId;
            }
            var documentInfo = DocumentInfo.GetLinkedDocument(LinkedDocumentInformationData, uid_Instance);
            if (documentInfo != null)
            {
                windowDocument = documentInfo.document;
            }

            window = CollectorUtils.GetElement(windowDocument, dr[_linkedElement_FieldName].ToString());
        }
        
        /// <summary>
        /// Same lookup keyed by radiator; the out values stay null unless exactly one row matches,
        /// so both zero and duplicate rows yield nothing.
        /// </summary>
        public void GetData(Element radiator, out Instance instance, out Element window)
        {
            instance = null;
            window = null;

            var dataView = GetDataView(radiator.UniqueId);
            if (dataView.Count == 1)
            {
                var dr = dataView[0].Row;
                radiator = CollectorUtils.GetElement(_document, dr[Code_FieldName].ToString());
                instance = CollectorUtils.GetElement(_document, dr[Value_FieldName].ToString()) as Instance;

                var windowDocument = _document;
                string uid_Instance = null;
                if (instance != null)
                {
                    uid_Instance = instance.UniqueId;
                }
                var documentInfo = DocumentInfo.GetLinkedDocument(LinkedDocumentInformationData, uid_Instance);
                if (documentInfo != null)
                {
                    windowDocument = documentInfo.document;
                }

                window = CollectorUtils.GetElement(windowDocument, dr[_linkedElement_FieldName].ToString());
            }
        }
        /// <summary>
        /// Removes rows whose radiator or window no longer resolves. Removing from a collection
        /// invalidates the foreach enumerator, so after each removal the loop breaks and rescans
        /// from the first row; a row whose lookup throws is kept.
        /// </summary>
        protected static void ClearData(InsertedRadiatorDataPersistence2 result)
        {
            try
            {
                bool restart = true;
                while (restart)
                {
                    restart = false;
                    foreach (DataRow dr in result._dataTable.Rows)
                    {
                        try
                        {
                            Element radiator;
                            Instance instance;
                            Element window;
                            result.GetData(dr, out radiator, out instance, out window);

                            if (radiator == null || window == null)
                            {
                                result._dataTable.Rows.Remove(dr);
                                restart = true;
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For a row whose radiator is gone, only the stored UniqueId is added to deletedUids. When
        /// the radiator exists but its window is gone, the radiator is passed to DeleteElement.
        /// Otherwise an unlocked radiator is moved onto checkPoint.
        /// </summary>
        public virtual void CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)
        {
            try
            {
                Element radiator;
                Instance instance;
                Element window;
                GetData(dr, out radiator, out instance, out window);
                if (window == null || radiator == null)
                {
                    if (radiator == null)
                    {
                        deletedUids.Add(dr[Code_FieldName].ToString());
                        return;
                    }

                    DeleteElement(radiator, ref deletedUids);

                    return;
                }

                XYZ checkPoint = null;
                XYZ lpRadiator = null;
                GetInsertedRadiatorData(window, radiator, ref checkPoint, ref lpRadiator);
                // lpRadiator stays null when GetInsertedRadiatorData threw before setting it, and
                // then nothing is moved.
                if (lpRadiator != null)
                {
                    //if locked, return
                    if (ParameterUtils.GetParameterValueAsBooleanNotNullable(radiator, RadiatorParameters.SizeLock_ParameterName))
                    {
                        return;
                    }

                    var distanceTo = checkPoint.DistanceTo(lpRadiator);
                    // The 0.001 tolerance is in Revit internal length units (feet), so a radiator
                    // already in place is not touched; for example, one that is 0.0005 ft off
                    // stays where it is.
                    if (distanceTo > 0.001)
                    {
                        var translation = checkPoint - lpRadiator;
                        TransformationUtils.MoveElement(radiator, translation, true);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)  ", ex);
            }
        }

        /// <summary>
        /// Overload for callers that need only the target point and the radiator's current point.
        /// </summary>
        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator)
        {
            SpatialElement spatialElement;
            XYZ wallOrientation;
            GetInsertedRadiatorData(window, radiator, ref checkPoint, ref lpRadiator, out spatialElement, out wallOrientation);
        }

        /// <summary>
        /// checkPoint is the point on the room's finish boundary nearest the window location, kept
        /// at the radiator's height, and lpRadiator is the radiator's location point. A window in a
        /// linked model is first transformed into host coordinates so both points share one
        /// coordinate system. On an exception the error is logged and the ref values keep whatever
        /// was set so far.
        /// </summary>
        public void GetInsertedRadiatorData(Element window, Element radiator, ref XYZ checkPoint, ref XYZ lpRadiator, out SpatialElement spatialElement, out XYZ wallOrientation)
        {
            spatialElement = null;
            wallOrientation = null;

            try
            {
                var elementInfoCS = new ElementInfoCS(window, null, true, LinkedDocumentInformationData);

                Wall wall = elementInfoCS.HostElement as Wall;
                if (wall == null)
                {
                    // A window nested inside another family has no wall host of its own, so the
                    // host of its parent component is tried instead.
                    FamilyInstance familyInstance = elementInfoCS.Element as FamilyInstance;
                    if (familyInstance != null)
                    {
                        wall = ((familyInstance.SuperComponent as FamilyInstance)?.Host as Wall);
                    }
                }

                spatialElement = ElementInfoCS.GetSpatialElement(elementInfoCS, false);

                SpatialElementBoundaryOptions spatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
                // Finish measures the boundary at the wall finish faces, so the target lies on the
                // room-side face.
                spatialElementBoundaryOptions.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;
                var curveSEArray = SpatialElementUtils.GetBoundaryCurveList(spatialElement, spatialElementBoundaryOptions);

                //mam bod na window -> chci ho překop na boudary space elementu
                XYZ window_LocationPoint = null;

                lpRadiator = LocationUtils.GetLocationPointPoint(radiator);
                var documentInfo = DocumentInfo.GetLinkedDocument(LinkedDocumentInformationData, window);
                if (documentInfo != null)
                {
                    var locationPointPoint = LocationUtils.GetLocationPointPoint(window);
                    // The link instance transform maps the window point from linked-model
                    // coordinates into host coordinates, and the wall orientation vector is mapped
                    // the same way.
                    window_LocationPoint = documentInfo.instance.GetTransform().OfPoint(locationPointPoint);

                    if (wall != null)
                    {
                        wallOrientation = documentInfo.instance.GetTransform().OfVector(wall.Orientation);
                    }
                }

                if (window_LocationPoint == null)
                {
                    window_LocationPoint = LocationUtils.GetLocationPointPoint(window);
                }

                if (wallOrientation == null)
                {
                    // When no wall was found this throws and wallOrientation stays null.
                    try
                    {
                        wallOrientation = wall.Orientation;
                    }
                    catch
                    {
                    }
                }

                XYZ End = null;
                CurveArrayUtils.GetNearestCurve(curveSEArray, window_LocationPoint, ref End);

                // Example: a nearest boundary point of (10, 4, 0) with the radiator at Z 1.2 gives
                // checkPoint (10, 4, 1.2), so only the horizontal position changes.
                checkPoint = new XYZ(End.X, End.Y, lpRadiator.Z);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Processes every row of the main table, then passes any collected UniqueIds to
        /// RefreshSerialization and regenerates the document so the moves take effect.
        /// </summary>
        public virtual void CorrectRadiatorsPositions()
        {
            try
            {
                List<String> deletedUids = new List<String>();
                var dataTableMain = GetDataTableMain();
                foreach (DataRow dr in dataTableMain.Rows)
                {
                    CorrectRadiatorsPositions(dr, ref deletedUids);
                }

                if (deletedUids.Count > 0)
                {
                    RefreshSerialization(deletedUids);
                }

                DocumentRefreshUtils.RegenerateDocument(_document);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Column that holds the window's UniqueId; InsertedRadiatorDataPersistence2 uses it as
        /// well.
        /// </summary>
        protected static string _linkedElement_FieldName = "LinkedElement";
    }
}
