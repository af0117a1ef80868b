/*
 * Extends the radiator–window table with a serialized rule parameter set per row, stored under its
 * own InsertedRadiatorData2 schema. Init loads the table, purges stale rows and builds
 * _extendetData, an in-memory copy of the main table. In that copy each row's XML rule set is
 * deserialized and its power parameter name, room extension and minimal width are cached.
 * CorrectRadiatorsPositions walks the copy, records each radiator's room and shifts the target
 * point by the rule set's offset. GetPower_ParameterName answers per room number from these cached
 * columns, so it relies on a positioning pass having filled the room columns first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FenveRex.Extentions.Common.Persistence;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using SerializationUtils = NordeMex.Utilities.SerializationUtils;
using FenveRex.UnitUtilities;
using Autodesk.Revit.DB;
using System.Linq;

namespace FenveRex.Extentions.Calculate.Heating
{
    public class InsertedRadiatorDataPersistence2 : InsertedRadiatorDataPersistence
    {
        /// <summary>
        /// Runtime copy of the main table plus derived columns. Rows added after Init are not in
        /// it, and it stays null when Init has just created the table columns.
        /// </summary>
        private DataTable _extendetData;
        /// <summary>
        /// The result depends on the stored columns. With neither the window column nor the rule
        /// column, both are added and _extendetData is not built. With a rule column but no window
        /// column, the table is discarded, Serialize(true) is called, and an empty instance or null
        /// is returned. When the window column is present, stale rows are purged and the extended
        /// copy is built.
        /// </summary>
        public static InsertedRadiatorDataPersistence2 Init(Document document, List<DocumentInfo> linkedDocumentInformationData, bool initNewOnFailure)
        {
            try
            {
                InsertedRadiatorDataPersistence2 result = new InsertedRadiatorDataPersistence2();
                result.LinkedDocumentInformationData = linkedDocumentInformationData;
                result.InitData(document, RadiatorParameters.InsertedRadiatorData2_SchemaName, new Guid(RadiatorParameters.InsertedRadiatorData2_GUID), RadiatorParameters.InsertedRadiatorData2_FieldName, RadiatorParameters.InsertedRadiatorData2_Documentation);

                if (!result._dataTable.Columns.Contains(InsertedRadiatorDataPersistence._linkedElement_FieldName))
                {
                    result._dataTable.Columns.Add(InsertedRadiatorDataPersistence._linkedElement_FieldName);
                    if (!result._dataTable.Columns.Contains(_rss_FieldName))
                    {
                        result._dataTable.Columns.Add(_rss_FieldName);
                    }
                    else
                    {
                        result._dataTable = null;
                        result.Serialize(true);

                        if (initNewOnFailure)
                        {
                            return new InsertedRadiatorDataPersistence2();
                        }
                        return null;
                    }
                }
                else
                {
                    // ClearData runs before the copy is made, so the copy only holds rows whose
                    // radiator and window still resolve.
                    ClearData(result);

                    result.InitExtendetData();
                }

                return result;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Init(Document document, List<LinkedDocInfo> linkedDocumentInformationData, bool initNewOnFailure)  ", ex);
            }

            if (initNewOnFailure)
            {
                return new InsertedRadiatorDataPersistence2();
            }
            return null;
        }

        /// <summary>
        /// Returns false only when copying the table or adding columns throws. A row whose rule set
        /// fails to deserialize is kept, with its derived columns left as DBNull.
        /// </summary>
        private bool InitExtendetData()
        {
            try
            {
                _extendetData = _dataSet.Tables[Main_TableName].Copy();
                // Typed columns hold the rule set object, the SpatialElement and the doubles per
                // row, while PowerParameter and SpatialElementNumber are plain string columns.
                _extendetData.Columns.Add(_rss_Object_FieldName, typeof(RuleParameterSet));
                _extendetData.Columns.Add(PowerParameter_FieldName);
                _extendetData.Columns.Add(SpatialElementNumber_FieldName);
                _extendetData.Columns.Add(SpatialElement_FieldName, typeof(SpatialElement));
                _extendetData.Columns.Add(SEExtension_FieldName, typeof(double));
                _extendetData.Columns.Add(MinimalWidth_FieldName, typeof(double));

                foreach (DataRow dr in _extendetData.Rows)
                {
                    try
                    {
                        RuleParameterSet ruleParameterSet = SerializationUtils.Serializer.DeserializeXml(dr[_rss_FieldName].ToString(), typeof(RuleParameterSet)) as RuleParameterSet;
                        dr[_rss_Object_FieldName] = ruleParameterSet;
                        dr[PowerParameter_FieldName] = ruleParameterSet.GetValueString(PowerParameter_FieldName);

                        double seExtention = ruleParameterSet.GetValueDouble(SEExtension_FieldName, 0);
                        // The extension is read in project units, converted to internal length
                        // units, then doubled and negated; for example, a value that converts to
                        // 0.25 ft is stored as -0.5.
                        dr[SEExtension_FieldName] = MyUnit.CovertToAPI(seExtention, _document, UnitType.UT_Length) * 2 * (-1);

						// Defaults to 1.5 when the rule set has no value, and unlike the extension
						// it is stored without unit conversion.
						double minimalWidth = ruleParameterSet.GetValueDouble(MinimalWidth_FieldName, 1.5);
						dr[MinimalWidth_FieldName] = minimalWidth;
                    }
                    catch
                    {

                    }
					
                }

                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return false;
        }

        /// <summary>
        /// The rule set is written only into a row the base call has just created. For a radiator
        /// already stored, dataRow stays null and the existing rule set is kept. When serialize is
        /// true, the base call saves before this assignment.
        /// </summary>
        public override void AddInsertedRadiatorData(ref DataRow dataRow, Element radiator, Element window, bool serialize = false, string ruleParametersSet_Serialized = null)
        {
            base.AddInsertedRadiatorData(ref dataRow, radiator, window, serialize, ruleParametersSet_Serialized);

            if (ruleParametersSet_Serialized != null && dataRow != null)
            {
                dataRow[_rss_FieldName] = ruleParametersSet_Serialized;
            }
        }

        /// <summary>
        /// Iterates the extended copy instead of the main table, because the per-row override
        /// writes the spatial element columns and reads the deserialized rule set, which exist only
        /// there.
        /// </summary>
        public override void CorrectRadiatorsPositions()
        {
            try
            {
                List<String> deletedUids = new List<String>();
                var dataTableMain = _extendetData;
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
        /// Same cleanup and move as the base method, plus it records the radiator's room in the row
        /// and applies the rule set's Offset before the move.
        /// </summary>
        public override void CorrectRadiatorsPositions(DataRow dr, ref List<string> deletedUids)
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
                SpatialElement spatialElement = null;
                XYZ wallOrientation = null;

                GetInsertedRadiatorData(window, radiator, ref checkPoint, ref lpRadiator, out spatialElement, out wallOrientation);
                // Stored before the lock check, so a locked radiator can still be found by room
                // number in GetPower_ParameterName.
                dr[SpatialElement_FieldName] = spatialElement;
                dr[SpatialElementNumber_FieldName] = spatialElement.Number;

                var rss = dr[_rss_Object_FieldName] as RuleParameterSet;
                // Offset is in project units, and values within 0.001 of zero count as no offset.
                double offset = rss.GetValueDouble("Offset", 0);
                if (Math.Abs(offset) > 0.001)
                {
                    var offsetAPI = MyUnit.CovertToAPI(offset, _document, UnitType.UT_Length);
                    // Example: an offset that converts to 0.3 ft gives checkPoint + vector2SE *
                    // 0.3, where the vector comes from the room, the boundary point and the wall
                    // orientation.
                    XYZ vector2SE = SpatialElementUtils.GetVector2SpaceElement(spatialElement, checkPoint, wallOrientation);
                    checkPoint = checkPoint + vector2SE * offsetAPI;
                }

                if (lpRadiator != null)
                {
                    //if locked, return
                    if (ParameterUtils.GetParameterValueAsBooleanNotNullable(radiator, RadiatorParameters.SizeLock_ParameterName))
                    {
                        return;
                    }

                    var distanceTo = checkPoint.DistanceTo(lpRadiator);
                    if (distanceTo > 0.001)
                    {
                        var translation = checkPoint - lpRadiator;
                        TransformationUtils.MoveElement(radiator, translation, true);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Filters the extended rows by room number, with quotes escaped by SqlEncode.
        /// ToTable(true, …) keeps distinct room/power pairs, so a name is returned only when all
        /// radiators in the room agree. Two radiators naming one parameter give one row and return
        /// it; two different names give two rows and null. Extension and width come from the first
        /// matching row.
        /// </summary>
        public string GetPower_ParameterName(string roomNumber, ref double seExtention, ref double minimalWidth)
        {
            try
            {
                DataView dataView = new DataView(_extendetData, SpatialElementNumber_FieldName + "='" + DataSetUtilities.SqlEncode(roomNumber) + "'", "", DataViewRowState.CurrentRows);
                DataTable dataTable = dataView.ToTable(true, new string[] { SpatialElementNumber_FieldName, PowerParameter_FieldName });
                if (dataTable.Rows.Count == 1)
                {
                    try
                    {
                        // The cast throws on DBNull, which leaves the caller's value unchanged;
                        // the same holds for minimalWidth below.
                        seExtention = (double)dataView[0][SEExtension_FieldName];
                    }
                    catch
                    {

                    }

                    try
                    {
                        minimalWidth = (double)dataView[0][MinimalWidth_FieldName];
                    }
                    catch
                    {

                    }

                    return dataTable.Rows[0][PowerParameter_FieldName].ToString();
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return null;
        }
        /// <summary>
        /// Column with the rule set as serialized XML; it is the only one of these columns that is
        /// added to the stored table.
        /// </summary>
        protected static string _rss_FieldName = "RuleParameterSet";
        /// <summary>
        /// Names of the columns that exist only in _extendetData and are filled by InitExtendetData
        /// and CorrectRadiatorsPositions.
        /// </summary>
        protected static string _rss_Object_FieldName = "RuleParameterSet_Object";
        protected static string PowerParameter_FieldName = "PowerParameter";
        protected static string SpatialElementNumber_FieldName = "SpatialElementNumber";
        protected static string SpatialElement_FieldName = "SpatialElement";
        protected static string SEExtension_FieldName = "SEExtension";
        protected static string MinimalWidth_FieldName = "MinimalWidth";


    }
}
