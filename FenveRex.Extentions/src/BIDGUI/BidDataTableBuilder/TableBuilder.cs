/*
 * Builds and maintains a DataTable of Revit elements with one row per ElementInfoCS, and keeps
 * each row's element and its list of read parameters in two hidden columns so later calls can
 * re-read values. The table build gathers the parameters first: which ones exist on the elements,
 * which all elements share, and which belong to each element. It then creates typed columns from
 * the parameter storage types and fills rows from both ElementInfoCS properties (the grouping
 * columns) and Revit parameter values. The static AddMissingValues, Refill*,
 * CheckTableForRemovedItems and RemoveItemsFromDataTable methods work on a table built that way
 * and depend on both hidden columns being present. Values are written through AddValue, which
 * skips columns the table lacks, so grouping and parameter writes never create columns themselves.
 */
namespace FenveRex.Extentions.BIDGUI.BidDataTableBuilder
{
    using System;
    using NordeMex.GlobalConstants;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using NordeMex.DebugUtilities;
    using NordeMex.ElementExtentions;
    using NordeMex.ElementUtils;
    using NordeMex.Global;
    using NordeMex.Utilities;
    using Autodesk.Revit.DB;
    using FenveRex.Extentions.Utilities;
    /// <summary>
    /// Instances carry only the progress flag and the grouping switch; every other member is static
    /// and works on a DataTable handed to it.
    /// </summary>
    public class TableBuilder
    {
        /// <summary>
        /// Read only by BuildTableBySelectedParametersWithAllParametersExtraction to show and later
        /// hide the progress display.
        /// </summary>
        private bool _showProgress;

        /// <summary>
        /// Passed to three places in the build: to GetBidGroupingParameterInfos, to
        /// ExtractParametersFromElements (which adds grouping names to each element's name list),
        /// and to ProceedElementNEW (which writes grouping values into rows).
        /// </summary>
        public bool AddBidGoupingParameters = true;

        public TableBuilder(bool showProgress)
        {
            this._showProgress = showProgress;
        }
        /// <summary>
        /// Builds data table by selected parameters
        /// - extracts the list of reed-only and read-write parameters when elements are belongs different categories. 
        /// foreach element from list
        ///     1) foreach parameter in selected parameter from list need show than check that this parameter contains in element
        ///        / parameters for element sometimes are different, to do it
        ///     2) try to read all elements parameters and fill in different collections
        ///         allParameters- list for creating columns
        ///         commonParameters - list for furthеr reading together with selected 
        ///         currentElementPrameters  - allow to create ElementINfoCS
        /// insered all columns in table
        /// read selected parameters for each element and fill in corresponding to element cell
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="initialParameters"></param>
        /// <param name="allParameters"></param>
        /// <param name="commonParameters"></param>
        /// <param name="documentHolder"></param>
        /// <param name="hiddenColumns"></param>
        /// <returns></returns>
        public DataTable BuildTableBySelectedParametersWithAllParametersExtraction(List<ElementInfoCS> elements, List<ParameterInfo> initialParameters, ref List<ParameterInfo> allParameters, ref List<ParameterInfo> commonParameters, DocumentContainer documentHolder, ref List<string> hiddenColumns)
        {
            // Hide at the end still runs when building fails, because failures inside the build
            // are caught before that point.
            if (this._showProgress)
            {
                ProgressUtilities.Show(Mui.Localization.GetString("messageReadingProject"));
            }

            // The ref lists are replaced, not appended to, so a caller's lists from an earlier
            // call are not mixed in; the caller sees these new lists on return.
            allParameters = new List<ParameterInfo>();
            commonParameters = new List<ParameterInfo>();

            // Unlike the parameter lists, hiddenColumns is appended to, so names from an earlier
            // call stay in it.
            if (hiddenColumns == null)
            {
                hiddenColumns = new List<string>();
            }

            DataTable dt = new DataTable();
          
            // With a null documentHolder the method returns a table with no columns and no rows;
            // documentHolder is not read beyond this check.
            if (documentHolder != null)
            {
                try
                {
                    // Scratch list that ExtractParametersFromElements clears and refills for each
                    // element; its contents decide which parameters stay in commonParameters.
                    List<string> currentElementParameters = new List<string>();

                    // this dictionary contains the parameter an read-only and read-write for every element
                    var elementParameters = new Dictionary<string, List<Tuple<Parameter, bool>>>();           

                    // Grouping infos enter allParameters first, so their columns come right after
                    // the hidden ones and the first element copies them into commonParameters.
                    allParameters.AddRange(BidDataBidGroupingConstants.GetBidGroupingParameterInfos(this.AddBidGoupingParameters));

                    // Hidden columns are created before any parameter column; CreateTableColumns
                    // skips names that already exist, so a parameter with one of these names gets
                    // no column of its own.
                    dt.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
                    hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);

                    // Typed object because each cell holds a List<ParameterInfo>; AddMissingValues
                    // and the refill methods read it back with an as-cast.
                    dt.Columns.Add(GlobalConstantsBid.BidBrowserField_ParameterInfoList, typeof(object));
                    hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ParameterInfoList);

                  
                    // Columns can only be created after this pass, because a column exists for
                    // every visible parameter found on any element, not just on the first.
                    ExtractParametersFromElements(elements, initialParameters, AddBidGoupingParameters, allParameters, commonParameters, currentElementParameters, elementParameters);
                    
                    // here all columns for read-only and read-wite parameters are added
                    CreateTableColumns(allParameters, dt);

                    // Incremented by each ProceedElementNEW call; nothing in this method reads it
                    // afterwards.
                    int rowCounter = 0;

                    // here the table is fillen with values of parameters
                    foreach (var e in elements)
                    {
                        try
                        {
                            // Stays null when the element is missing or has no dictionary entry;
                            // ProceedElementNEW then writes only grouping and hidden values for
                            // that row.
                            List<Tuple<Parameter, bool>> elementPatameterByElement = null;

                            try
                            {
                                // The dictionary holds only the initially selected parameters
                                // found on each element, so columns added from other instance or
                                // type parameters stay DBNull until AddMissingValues or a refill
                                // writes them.
                                if (e.Element != null && elementParameters.ContainsKey(e.Element.UniqueId))
                                {
                                    elementPatameterByElement = elementParameters[e.Element.UniqueId];
                                }
                            }
                            catch
                            {
                                
                            }

                            // A null row argument makes ProceedElementNEW create and append a new
                            // row; an exception for one element is logged and the loop moves on.
                            ProceedElementNEW(AddBidGoupingParameters, e, elementPatameterByElement, ref dt, ref rowCounter);
                        }
                        catch (Exception ex)
                        {
                            DebugUtils.WriteLine(" BuildTable. Wrong Element1  ", ex);
                        }
                    }
                }
                catch
                {
                }
            }

            if (this._showProgress)
            {
                ProgressUtilities.Hide();
            }

            // After a failure part-way through, the table returned is whatever was built up to
            // that point.
            return dt;
        }

        /// <summary>
        /// Extract parameters in the way:
        ///     foreach element from list elements
        ///     foreach parameter from list selected parameters
        ///     test is selected parameter by parameter is exist (instance) or type parameters in current element
        ///     
        ///     Creates list of col names for creation table columns
        ///        all parameters = initial parameters + bid package data + 
        ///        common parameters + paratemer by element
        ///        currentelementparamaters
        ///         allParameters- list for creating columns
        ///         commonParameters - list for furthеr reading together with selected 
        ///         currentElementPrameters  - allow to create ElementINfoCS
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="initialParameters"></param>
        /// <param name="addBidGouping"></param>
        /// <param name="allParameters"></param>
        /// <param name="commonParameters"></param>
        /// <param name="currentElementParameters"></param>
        /// <param name="elementParameters"></param>
        private static void ExtractParametersFromElements(List<ElementInfoCS> elements, List<ParameterInfo> initialParameters, bool addBidGouping, List<ParameterInfo> allParameters, List<ParameterInfo> commonParameters, List<string> currentElementParameters, Dictionary<string, List<Tuple<Parameter, bool>>> elementParameters)
        {
            // False means no element has been processed yet; the first successfully processed
            // element seeds commonParameters, later ones narrow it.
            bool firstElement = false;

            // Cache from a composite key to the visible instance and type parameter names, so
            // elements that share a key skip walking their parameter sets.
            var bidParametersForDocument = new Dictionary<string, List<string>>();

            foreach (var e in elements)
            {
                try
                {
                    // Entries without an Element get no dictionary entry and take no part in
                    // narrowing commonParameters.
                    if (e.Element == null)
                    {
                        continue;
                    }

                    // Entries with the same UniqueId share one list, so a repeated element appends
                    // its found parameters a second time.
                    if (!elementParameters.ContainsKey(e.Element.UniqueId))
                    {
                        elementParameters.Add(e.Element.UniqueId, new List<Tuple<Parameter, bool>>());
                    }

                    // Holds names for the current element only; grouping names go in first so that
                    // the intersection below never drops them when the switch is on.
                    currentElementParameters.Clear();

                    if (addBidGouping)
                    {
                        BidDataBidGroupingConstants.AddCurentElementParameters(currentElementParameters);
                    }

                    foreach (ParameterInfo pI in initialParameters)
                    {
                        // Seeded from the info's Instance flag and updated by the ref call; the
                        // resulting flag is stored with the parameter for use when the row is
                        // filled.
                        bool parameterIsInstance = pI.Instance;
                        Parameter p = ParameterInfo.GetParameterInstanceOrType(e.Element, pI, ref parameterIsInstance);
                        if (p != null)
                        {
                            // allParameters is de-duplicated by name, so the first info for a name
                            // wins; an initial parameter added here keeps its info even if an
                            // element parameter of that name follows.
                            if (!allParameters.Any(x => x.Name == pI.Name))
                            {
                                allParameters.Add(pI);
                            }

                            if (elementParameters.ContainsKey(e.Element.UniqueId))
                            {
                                elementParameters[e.Element.UniqueId].Add(new Tuple<Parameter, bool>(p, parameterIsInstance));
                            }
                        }
                    }

                    string familyTypeDocumentGroupAndSubIdKey;

                    try
                    {
                        // Example: family-type text "DoorA", assembly id 12, group id 34 and a
                        // parameter set of size 56 give the key "DoorA123456"; elements with the
                        // same text, ids and parameter count reuse the cached names.
                        familyTypeDocumentGroupAndSubIdKey = e.FamilyAndTypeAndCategoryAndDocument + e.Element.AssemblyInstanceId.IntegerValue.ToString() + GroupUtils.GetGroupID(e.Element).IntegerValue.ToString();

                        try
                        {
                            // Kept in its own try so that a failure here leaves the key without
                            // the count instead of skipping the element's parameters.
                            familyTypeDocumentGroupAndSubIdKey += ParameterUtils.ParametersSet(e.Element).Size.ToString();
                        }
                        catch
                        {
                        }

                        #region ADD Bid Key Packages

                        // Only the first element with a given key walks its instance and type
                        // parameters; it also adds any new names to allParameters.
                        if (!bidParametersForDocument.ContainsKey(familyTypeDocumentGroupAndSubIdKey))
                        {
                            bidParametersForDocument.Add(familyTypeDocumentGroupAndSubIdKey, new List<string>());

                            // add element parameters

                            foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                            {
                                // Hidden parameters are left out of both the columns and the name
                                // lists, so they also drop out of commonParameters.
                                if (!allParameters.Any(x => x.Name == p.Definition.Name) && !ParameterUtils.IsParameterHidden(p.Definition))
                                {
                                    // Instance-level parameters are wrapped with true, type-level
                                    // ones below with false.
                                    allParameters.Add(new ParameterInfo(p, true));
                                }

                                if (!ParameterUtils.IsParameterHidden(p.Definition))
                                {
                                    currentElementParameters.Add(p.Definition.Name);
                                    bidParametersForDocument[familyTypeDocumentGroupAndSubIdKey].Add(p.Definition.Name);
                                }
                            }

                            // add type parameters
                            ElementId phaseTypeId = e.Element.GetTypeId();
                            // Type parameters are read from the element's type; when the lookup
                            // returns null only instance parameters are gathered.
                            Element phaseType = CollectorUtils.GetElement(e.Element.Document, phaseTypeId);

                            if (phaseType != null)
                            {
                                foreach (Parameter p in ParameterUtils.ParametersSet(phaseType))
                                {
                                    if (!allParameters.Any(x => x.Name == p.Definition.Name) && !ParameterUtils.IsParameterHidden(p.Definition))
                                    {
                                        // A type parameter whose name already came from an
                                        // instance parameter adds no second info, but its name is
                                        // still listed again for the element.
                                        allParameters.Add(new ParameterInfo(p, false));
                                    }

                                    if (!ParameterUtils.IsParameterHidden(p.Definition))
                                    {
                                        currentElementParameters.Add(p.Definition.Name);
                                        bidParametersForDocument[familyTypeDocumentGroupAndSubIdKey].Add(p.Definition.Name);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A cached key reuses the stored names; allParameters needs no change
                            // because the element that filled the cache already added them.
                            if (bidParametersForDocument[familyTypeDocumentGroupAndSubIdKey] != null)
                            {
                                currentElementParameters.AddRange(bidParametersForDocument[familyTypeDocumentGroupAndSubIdKey]);
                            }
                        }
                    }
                    catch
                    {
                    }

                    #endregion

                    #region Handle common parameters

                    // Intersection by name: if the first element yields A, B, C and the second B,
                    // C, D, common becomes B, C; a third with only C leaves C. If building the key
                    // or reading parameters threw, only names gathered before the failure count,
                    // which narrows the list further.
                    if (!firstElement)
                    {
                        commonParameters.AddRange(allParameters);
                        firstElement = true;
                    }
                    else
                    {
                        // recreate new common parameters list
                        commonParameters.RemoveAll(x => !currentElementParameters.Any(y => y == x.Name));
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    // The element is logged and skipped; elements already processed keep their
                    // contributions.
                    DebugUtils.WriteLine(" BuildTable. Wrong Element  ", ex);
                }
            }
        }

        /// <summary>
        /// Adds values to table row for bid grouping )console family type mark level dep and other
        /// built-in etc
        /// </summary>
        /// <param name="e"></param>
        /// <param name="row"></param>
        public static void AddBidGroupingValuesToRow(ElementInfoCS e, DataRow row)
        {
            // Forwards to the ref overload, which never reassigns row, so both write the same
            // cells.
            AddBidGroupingValuesToRow(e, ref row);
        }

        /// <summary>
        /// Adds values to table row for bid grouping )console family type mark level dep and other
        /// built-in etc
        /// </summary>
        /// <param name="e"></param>
        /// <param name="row"></param>
        public static void AddBidGroupingValuesToRow(ElementInfoCS e, ref DataRow row)
        {
            // A throw while reading any ElementInfoCS property stops the remaining assignments
            // with no report; cells already written keep their values.
            try
            {
                // The Type cell takes the live element's name when there is one; otherwise the
                // stored Type text is used, and blank text leaves the cell as it was.
                if (e.Element != null)
                {
                    try
                    {
                        AddValue(row, GlobalConstantsBid.ColumnName_Type, e.Element.Name);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(e.Type))
                    {
                        AddValue(row, GlobalConstantsBid.ColumnName_Type, e.Type);
                    }
                }

                // AddValue writes only to columns the table has, so grouping columns missing from
                // the table are skipped one by one without error.
                AddValue(row, GlobalConstantsBid.ColumnName_Document, e.Document);
                AddValue(row, GlobalConstantsBid.ColumnName_Id, e.Id);
                AddValue(row, GlobalConstantsBid.ColumnName_Category, e.Category);
                AddValue(row, GlobalConstantsBid.ColumnName_Phase, e.Phase);
                AddValue(row, GlobalConstants.ParameterName_Mark, e.Mark);
                AddValue(row, GlobalConstantsBid.ColumnName_Family, e.Family);
                AddValue(row, GlobalConstantsBid.ColumnName_Type_Mark, e.TypeMark);
                AddValue(row, GlobalConstantsBid.ColumnName_Level, e.Level);
                AddValue(row, GlobalConstantsBid.ColumnName_Department, e.Department);
                AddValue(row, GlobalConstantsBid.ColumnName_Room_Name, e.RoomName);
                AddValue(row, GlobalConstantsBid.ColumnName_Room_Number, e.RoomNumber);
                AddValue(row, GlobalConstantsBid.ColumnName_Functionality, e.Functionality);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Category, e.HostCategory);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Family, e.HostFamily);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Type, e.HostType);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Mark, e.HostMark);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Type_Mark, e.HostTypeMark);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Keynote, e.HostTypeKeyNote);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Comments, e.HostComments);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_ID, e.HostID);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Type_Description, e.HostTypeDescription);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Type_FireRating, e.HostTypeFireRating);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, e.HostTypeAssemblyCode);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, e.HostTypeAssemblyDescription);
                AddValue(row, GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, e.HostTypeManufacturer);
                AddValue(row, GlobalConstantsBid.ColumnName_System_Name, e.SystemName);
                AddValue(row, GlobalConstantsBid.ColumnName_System_Type, e.SystemType);
                AddValue(row, GlobalConstantsBid.ColumnName_Space_Name, e.SpaceName);
                AddValue(row, GlobalConstantsBid.ColumnName_Space_Number, e.SpaceNumber);
                AddValue(row, GlobalConstantsBid.ColumnName_Zone_Name, e.ZoneName);
                AddValue(row, GlobalConstantsBid.ColumnName_Assembly_Category, e.AssemblyCategory);
                AddValue(row, GlobalConstantsBid.ColumnName_Assembly_ID, e.AssemblyID);
                AddValue(row, GlobalConstantsBid.ColumnName_Assembly_Mark, e.AssemblyMark);
                AddValue(row, GlobalConstantsBid.ColumnName_Assembly_Family, e.AssemblyFamily);
                AddValue(row, GlobalConstantsBid.ColumnName_Assembly_Type, e.AssemblyType);
                AddValue(row, GlobalConstantsBid.ColumnName_Group_ID, e.GroupID);
                AddValue(row, GlobalConstantsBid.ColumnName_Group_Name, e.GroupName);

                // Nest level needs the live element; without one, or when it cannot be computed,
                // the cell keeps its previous value.
                if (e.Element != null)
                {
                    try
                    {
                        AddValue(row, GlobalConstantsBid.ColumnName_NestLevel, SubComponentsUtils.GetNestLevel(e.Element));
                    }
                    catch
                    {
                    }
                }

                AddValue(row, GlobalConstantsBid.ColumnName_BID_Keynote, e.BID_Keynote);
                AddValue(row, GlobalConstantsBid.ColumnName_BID_Phase, e.BID_Phase);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cerates new columns for the table with the name of parameters
        /// </summary>
        /// <param name="allParameters"></param>
        /// <param name="dt"></param>
        public static void CreateTableColumns(List<ParameterInfo> allParameters, DataTable dt)
        {
            // Column order follows allParameters order, which puts grouping columns before
            // parameter columns.
            foreach (ParameterInfo pI in allParameters)
            {
                try
                {
                    // Blank names get no column; only DuplicateNameException is swallowed, so any
                    // other exception leaves the loop and later parameters get no column.
                    if (!string.IsNullOrWhiteSpace(pI.Name) && !dt.Columns.Contains(pI.Name))
                    {
                        AddColumnToDataTable(ref dt, pI.Name, pI.ParameterType, pI.StorageType, pI.BuiltinParam);
                    }
                }
                catch (DuplicateNameException)
                {
                }
            }
        }

        /// <summary>
        /// Adds column to datatable with the column type chosen by parameter storage type
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="name"></param>
        /// <param name="parameterType"></param>
        /// <param name="storageType"></param>
        /// <param name="builtInParameter"></param>
        private static void AddColumnToDataTable(ref DataTable dt, string name, ParameterType parameterType, StorageType storageType, BuiltInParameter builtInParameter)
        {
            // Each column type must match what the four-argument AddValue writes for that storage
            // type; for a storage type outside the four cases no column is added, and later writes
            // for that name are skipped.
            switch (storageType)
            {
                case StorageType.Integer:
                    {
                        // Text column because AddValue writes either a ViewDiscipline member or
                        // the raw number as text for this parameter.
                        if (builtInParameter == BuiltInParameter.VIEW_DISCIPLINE)
                        {
                            dt.Columns.Add(name, typeof(string));
                        }
                        else
                        {
                            // Boolean column to take the true or false that AddValue derives from
                            // the integer.
                            if (parameterType == ParameterType.YesNo)
                            {
                                dt.Columns.Add(name, typeof(bool));
                            }
                            else
                            {
                                dt.Columns.Add(name, typeof(int));
                            }
                        }

                        break;
                    }

                // Doubles are stored as text because AddValue writes the formatted AsValueString
                // result, so the column holds display strings with units, not numbers.
                case StorageType.Double:
                    dt.Columns.Add(name, typeof(string));
                    break;
                case StorageType.String:
                    dt.Columns.Add(name, typeof(string));
                    break;
                // Text because AddValue writes the name of the referenced element or category, not
                // the id.
                case StorageType.ElementId:
                    dt.Columns.Add(name, typeof(string));
                    break;

            }
        }

        /// <summary>
        /// Adds values to row from parameter eI elements and in.....
        /// </summary>
        /// <param name="addBidGouping"></param>
        /// <param name="e"></param>
        /// <param name="elementParameters"></param>
        /// <param name="dt"></param>
        /// <param name="rowCounter"></param>
        /// <param name="row"></param>
        public static void ProceedElementNEW(bool addBidGouping, ElementInfoCS e, List<Tuple<Parameter, bool>> elementParameters, ref DataTable dt, ref int rowCounter, DataRow row = null)
        {
            // A null row means create and append a new one; a row passed in is filled in place and
            // not added again, which lets callers rewrite an existing row.
            bool newRowAdding = row == null;

            // Counted even when an existing row is passed in.
            rowCounter++;

            if (newRowAdding)
            {
                row = dt.NewRow();
            }

            if (addBidGouping)
            {
                // Grouping values are written first; the parameter loop below skips grouping
                // names, so these cells are not overwritten.
                AddBidGroupingValuesToRow(e, ref row);
            }

            // create parameters collection of isntance o type
            var paramters = new List<ParameterInfo>();

            // go throw all added parameters to collection for following reading requests

            if (elementParameters != null)
            {
                // Builds the row's own parameter list, de-duplicated by name so the first tuple
                // for a name wins; each value write has its own try, so one failing parameter does
                // not stop the rest.
                foreach (var p in elementParameters)
                {
                    if (!paramters.Any(pI => pI.Name == p.Item1.Definition.Name))
                    {
                        paramters.Add(new ParameterInfo(p.Item1, p.Item2));
                    }

                    try
                    {
                        // Grouping names are skipped even when addBidGouping is false, so in that
                        // case their cells stay empty.
                        if (!GlobalConstantsBid.BidGroupingParameters.Contains(p.Item1.Definition.Name))
                        {
                            AddValue(row, p.Item1.Definition.Name, e.Element, p.Item1);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            // The list is stored even when empty; AddMissingValues and the refill methods later
            // read this list to know which parameters to re-read for the row.
            AddValue(row, GlobalConstantsBid.BidBrowserField_ParameterInfoList, paramters);
            AddValue(row, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, e);

            if (newRowAdding)
            {
                // Appended only after all cells are set, so the row enters the table fully filled.
                dt.Rows.Add(row);
            }
        }

        /// <summary>
        /// Adds missing values
        /// when column new was created then add to all elements read corresponding parameters
        /// </summary>
        /// <param name="selectedParametersInfoList"></param>
        /// <param name="dataTable"></param>
        public static void AddMissingValues(List<ParameterInfo> selectedParametersInfoList, ref DataTable dataTable)
        {
            try
            {
                // Every condition must hold, or nothing happens; checking both hidden columns
                // confirms the table has the layout the build creates.
                if (selectedParametersInfoList != null &&
                    selectedParametersInfoList.Count > 0 &&
                    dataTable != null && dataTable.Rows.Count > 0 &&
                    dataTable.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) &&
                    dataTable.Columns.Contains(GlobalConstantsBid.BidBrowserField_ParameterInfoList))
                {
                    foreach (DataRow r in dataTable.Rows)
                    {
                        // Each row is handled on its own; a row without a live element is left
                        // unchanged.
                        AddMissingValues(selectedParametersInfoList, r);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Add missing values for data row.
        /// When data row contrains new parameter then it s added for 
        /// data row wirh value
        /// </summary>
        /// <param name="selectedParametersInfoList"></param>
        /// <param name="r"></param>
        public static void AddMissingValues(List<ParameterInfo> selectedParametersInfoList, DataRow r)
        {
            try
            {
                // The as-casts yield null for DBNull or foreign cell contents, and the checks
                // below handle that.
                List<ParameterInfo> parametersForExtractList = r[GlobalConstantsBid.BidBrowserField_ParameterInfoList] as List<ParameterInfo>;
                ElementInfoCS elementInfoForUpdate = r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
             
                // Without a live element the row is left as it is, and its list is not written
                // back.
                if (elementInfoForUpdate != null && elementInfoForUpdate.Element != null)
                {
                    foreach (ParameterInfo pI in selectedParametersInfoList)
                    {
                        if (pI != null)
                        {
                            // Parameters already in the row's list are skipped, so repeat calls
                            // add only new ones: with A and B stored and B and C selected, only C
                            // is read.
                            if (parametersForExtractList != null && parametersForExtractList.Any(p => p.Name == pI.Name))
                            {
                                continue;
                            }

                            // Starts from the inverse of the info's Instance flag (the build
                            // starts from the flag itself); after the call, the negated result is
                            // what goes into the stored ParameterInfo.
                            bool parameterIsInstance = !pI.Instance;
                            Parameter p = ParameterInfo.GetParameterInstanceOrType(elementInfoForUpdate.Element, pI, ref parameterIsInstance);
                            if (p != null)
                            {
                                // A row that had no list gets one when its first new parameter is
                                // found.
                                if (parametersForExtractList == null)
                                {
                                    parametersForExtractList = new List<ParameterInfo>();
                                }

                                if (!parametersForExtractList.Any(x => x.Name == p.Definition.Name))
                                {
                                    var readOnlyPInfo = new ParameterInfo(p, !parameterIsInstance);
                                    parametersForExtractList.Add(readOnlyPInfo);
                                }

                                // Grouping values come from ElementInfoCS properties, not from the
                                // parameter, so they are not written here.
                                if (!GlobalConstantsBid.BidGroupingParameters.Contains(pI.Name))
                                {
                                    // This method creates no columns, so the value lands only if a
                                    // column named after the parameter definition already exists.
                                    AddValue(r, pI.Name, elementInfoForUpdate.Element, p);
                                }
                            }
                        }
                    }
                    // Writing back matters when a new list was created above; otherwise the cell
                    // already holds the same list object.
                    r[GlobalConstantsBid.BidBrowserField_ParameterInfoList] = parametersForExtractList;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds value and checks per4ameter storage type
        /// Set values corresponding to parameter storage type
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <param name="e"></param>
        /// <param name="p"></param>
        public static void AddValue(DataRow row, string columnName, Element e, Parameter p)
        {
            // Every branch writes to the column named by p.Definition.Name, and each value matches
            // the column type that AddColumnToDataTable chooses for the same storage type.
            switch (p.StorageType)
            {
                case StorageType.Integer:
                    {
                        // The definition is cast to InternalDefinition to read its
                        // BuiltInParameter; this parameter is handled apart from other integers.
                        if (((Autodesk.Revit.DB.InternalDefinition)p.Definition).BuiltInParameter == BuiltInParameter.VIEW_DISCIPLINE)
                        {
                            int intVal = p.AsInteger();
                            // A value that names a ViewDiscipline member is stored as that member;
                            // any other integer is stored as its decimal text.
                            if (Enum.IsDefined(typeof(Autodesk.Revit.DB.ViewDiscipline), intVal))
                            {
                                TableBuilder.AddValue(row, p.Definition.Name, (Autodesk.Revit.DB.ViewDiscipline)intVal);
                            }
                            else
                            {
                                TableBuilder.AddValue(row, p.Definition.Name, intVal.ToString());
                            }
                        }
                        else
                        {
                            if (p.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                            {
                                // Any positive integer becomes true; zero and negative values
                                // become false.
                                TableBuilder.AddValue(row, p.Definition.Name, p.AsInteger() > 0 ? true : false);
                            }
                            else
                            {
                                TableBuilder.AddValue(row, p.Definition.Name, p.AsInteger());
                            }
                        }

                        break;
                    }

                case StorageType.Double:
                    // AsValueString gives the display text formatted in the document's units, not
                    // the raw double.
                    TableBuilder.AddValue(row, p.Definition.Name, p.AsValueString());
                    break;
                case StorageType.String:
                    TableBuilder.AddValue(row, p.Definition.Name, p.AsString());
                    break;
                case StorageType.ElementId:
                    // Ids of zero or more are treated as elements and store the element's name;
                    // other ids apart from InvalidElementId are looked up as categories;
                    // InvalidElementId stores an empty string.
                    ElementId goodIds = p.AsElementId();

                    if (goodIds != null && goodIds.IntegerValue >= 0)
                    {
                        // If the lookup returns null, reading Name throws, and the caller's
                        // handler decides what follows: ProceedElementNEW skips that one
                        // parameter, and other callers stop at their row-level catch.
                        Element document = CollectorUtils.GetElement(e.Document, goodIds);
                        TableBuilder.AddValue(row, p.Definition.Name, document.Name);
                    }
                    else
                    {
                        if (goodIds != ElementId.InvalidElementId)
                        {
                            try
                            {
                                // A negative id that matches no category, or a failing lookup,
                                // both leave an empty string in the cell.
                                Category category = CollectorUtils.GetCategory(e.Document, goodIds.IntegerValue);

                                if (category != null)
                                {
                                    TableBuilder.AddValue(row, p.Definition.Name, category.Name);
                                }
                                else
                                {
                                    TableBuilder.AddValue(row, p.Definition.Name, "");
                                }
                            }
                            catch
                            {
                                TableBuilder.AddValue(row, p.Definition.Name, "");
                            }
                        }
                        else
                        {
                            TableBuilder.AddValue(row, p.Definition.Name, "");
                        }
                    }

                    break;
            }
        }
        /// <summary>
        /// String type values is thanked because in row no values with same names
        /// otherwhis accured error
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnName"></param>
        /// <param name="value"></param>
        public static void AddValue(DataRow row, string columnName, object value)
        {
            // The Contains check turns writes to absent columns into no-ops; a value the column
            // type cannot take is logged, and the cell keeps its previous value.
            try
            {
                if (row.Table.Columns.Contains(columnName))
                {
                    row[columnName] = value;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Re-reads the named parameters for rows whose live element has the same integer id as one
        /// in proceedElements; read-only rows are skipped. Every row is compared with every element
        /// without stopping at a match, and each pair has its own try.
        /// </summary>
        public static void RefillValues(List<Element> proceedElements, List<string> proceedParameterNames, ref DataTable dataTable)
        {
            try
            {
                foreach (DataRow r in dataTable.Rows)
                {
                    foreach (Element e in proceedElements)
                    {
                        try
                        {
                            ElementInfoCS elementInfoForUpdate = r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (elementInfoForUpdate != null && !elementInfoForUpdate.ReadOnly && elementInfoForUpdate.Element != null && elementInfoForUpdate.Element.Id.IntegerValue == e.Id.IntegerValue)
                            {
                                RefilDataRowWithParameters(proceedParameterNames, dataTable, r, elementInfoForUpdate);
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
        /// Uses the same row matching as RefillValues, but only rebuilds the row's ElementInfoCS
        /// and grouping cells; parameter cells are left untouched.
        /// </summary>
        public static void RefillElementInfoCSValues(List<Element> proceedElements, ref DataTable dataTable)
        {
            try
            {
                foreach (DataRow r in dataTable.Rows)
                {
                    foreach (Element e in proceedElements)
                    {
                        try
                        {
                            ElementInfoCS elementInfoForUpdate = r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (elementInfoForUpdate != null && !elementInfoForUpdate.ReadOnly && elementInfoForUpdate.Element != null && elementInfoForUpdate.Element.Id.IntegerValue == e.Id.IntegerValue)
                            {
                                RefilDataRowElementInfoParameters(r, elementInfoForUpdate);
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
        /// Re-reads the named parameters on every writable row with a live element, with no element
        /// filter.
        /// </summary>
        public static void RefillAllElementsValues(List<string> proceedParameterNames, ref DataTable dataTable)
        {
            try
            {
                foreach (DataRow r in dataTable.Rows)
                {
                    try
                    {
                        ElementInfoCS elementInfoForUpdate = r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                        if (elementInfoForUpdate != null && !elementInfoForUpdate.ReadOnly && elementInfoForUpdate.Element != null)
                        {
                            ElementId id = elementInfoForUpdate.Element.Id;
                            RefilDataRowWithParameters(proceedParameterNames, dataTable, r, elementInfoForUpdate);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each name, a parameter found on the element gets a column if needed, an entry in the
        /// row's list and a fresh value; a name not found as a parameter but listed as a grouping
        /// name rebuilds the row's ElementInfoCS instead.
        /// </summary>
        private static void RefilDataRowWithParameters(List<string> proceedParameterNames, DataTable dataTable, DataRow r, ElementInfoCS elementInfoForUpdate)
        {
            foreach (var proceedParameterName in proceedParameterNames)
            {
                // Starts false and is updated by the ref lookup; its negation is stored in a new
                // ParameterInfo below.
                bool isInstance = false;
                Parameter p = ParameterUtils.GetParameter_InstanceOrType(elementInfoForUpdate.Element, proceedParameterName, ref isInstance);

                if (p != null)
                {
                    if (!dataTable.Columns.Contains(proceedParameterName))
                    {
                        // The DataTable object is shared with the caller, so the new column
                        // appears in the caller's table; other rows hold DBNull in it until they
                        // are refilled.
                        AddColumnToDataTable(ref dataTable, proceedParameterName, p.Definition.ParameterType, p.StorageType, ((Autodesk.Revit.DB.InternalDefinition)p.Definition).BuiltInParameter);
                    }

                    // refill parameters list for new added parameters
                    // set all read only 

                    var parametersForExtractList = r[GlobalConstantsBid.BidBrowserField_ParameterInfoList] as List<ParameterInfo>;

                    // The row must already carry a parameter list, as rows built by
                    // ProceedElementNEW do; with no list, this call throws and the caller's catch
                    // drops the remaining names for this row.
                    if (!parametersForExtractList.Any(x => x.Name == proceedParameterName))
                    {
                        var readOnlyPInfo = new ParameterInfo(p, !isInstance);
                        parametersForExtractList.Add(readOnlyPInfo);
                    }

                    r[GlobalConstantsBid.BidBrowserField_ParameterInfoList] = parametersForExtractList;

                    // Value goes to the column named after the parameter definition, which matches
                    // the name just checked or added.
                    AddValue(r, proceedParameterName, elementInfoForUpdate.Element, p);
                }
                else
                {
                    // Grouping cells come from ElementInfoCS properties, so a fresh ElementInfoCS
                    // is built and all grouping cells are rewritten; this repeats for each
                    // grouping name in the list.
                    if (GlobalConstantsBid.BidGroupingParameters.Contains(proceedParameterName))
                    {
                        var eNew = new ElementInfoCS(elementInfoForUpdate.Element, true);

                        r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] = eNew;
                        AddBidGroupingValuesToRow(eNew, r);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the row's hidden ElementInfoCS with one built from the same Element, then
        /// rewrites the grouping cells; it does not check ReadOnly, so callers do that before
        /// calling.
        /// </summary>
        public static void RefilDataRowElementInfoParameters(DataRow r, ElementInfoCS elementInfoForUpdate)
        {
            var eNew = new ElementInfoCS(elementInfoForUpdate.Element, true);

            r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] = eNew;
            AddBidGroupingValuesToRow(eNew, r);
        }

         /// <summary>
         /// Queues a row for removal when reading its ElementInfoCS's Element or that Element's Id
         /// throws, which includes rows with no ElementInfoCS; rows whose Element is null stay.
         /// Removal waits until the loop ends, because removing rows while enumerating Rows would
         /// break the enumeration.
         /// </summary>
         public static void CheckTableForRemovedItems(ref DataTable dataTable)
        {
            try
            {
                var toRemove = new List<DataRow>();

                foreach (DataRow r in dataTable.Rows)
                {
                    try
                    {
                        ElementInfoCS elementInfoForUpdate = r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                        if (elementInfoForUpdate.Element != null)
                        {
                            // The read of Id is the test; its value is not used.
                            ElementId id = elementInfoForUpdate.Element.Id;
                        }
                    }
                    catch
                    {
                        toRemove.Add(r);
                    }
                }

                if (toRemove.Count > 0)
                {
                    foreach (DataRow r in toRemove)
                    {
                        dataTable.Rows.Remove(r);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each id, the scan stops at the first row whose ElementInfoCS Id matches, so at most
        /// one matching row per id is queued; rows whose ElementInfoCS cannot be read are queued as
        /// well.
        /// </summary>
        public static void RemoveItemsFromDataTable(ref DataTable dataTable, List<int> elementIdsForRemove)
        {
            try
            {
                var toRemove = new List<DataRow>();

                foreach (int iToRemove in elementIdsForRemove)
                {
                    foreach (DataRow r in dataTable.Rows)
                    {
                        try
                        {
                            var elementInfoFromRow = r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (elementInfoFromRow.Id == iToRemove)
                            {
                                toRemove.Add(r);
                                break;
                            }
                        }
                        catch
                        {
                            toRemove.Add(r);
                        }
                    }
                }

                if (toRemove.Count > 0)
                {
                    foreach (DataRow r in toRemove)
                    {
                        dataTable.Rows.Remove(r);
                    }
                }
            }
            catch
            {
            }
        }

         /// <summary>
         /// Nothing happens unless there are elements and rows; for each matching writable row, the
         /// grouping cells are rebuilt first and then every parameter in the row's list is re-read.
         /// </summary>
         public static void RefillElementInfosAndSelectedParametersValues(List<Element> proceedElements, ref DataTable dataTable)
        {
            try
            {
                if (proceedElements != null && proceedElements.Count > 0 && dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow r in dataTable.Rows)
                    {
                        foreach (Element e in proceedElements)
                        {
                            try
                            {
                                ElementInfoCS elementInfoForUpdate = r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                                if (elementInfoForUpdate != null && !elementInfoForUpdate.ReadOnly && elementInfoForUpdate.Element != null && elementInfoForUpdate.Element.Id.IntegerValue == e.Id.IntegerValue)
                                {
                                    RefilDataRowElementInfoParameters(r, elementInfoForUpdate);
                                    // Receives the previous ElementInfoCS object, whose Element is
                                    // the same one the rebuilt info wraps.
                                    RefillReadParametersForDataRow(r, elementInfoForUpdate);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-reads every parameter in the row's stored list; when excluding has entries, a
        /// parameter that matches one of them by IsEqual is skipped. Nothing here is caught, so a
        /// failing read reaches the caller's handler.
        /// </summary>
        public static void RefillReadParametersForDataRow(DataRow r, ElementInfoCS eI, List<ParameterInfo> excluding = null)
        {
            var parametersForExtractList = r[GlobalConstantsBid.BidBrowserField_ParameterInfoList] as List<ParameterInfo>;

            if (parametersForExtractList != null && parametersForExtractList.Count > 0)
            {
                foreach (ParameterInfo pI in parametersForExtractList)
                {
                    if (pI != null)
                    {
                        if (!excluding.IsNullOrEmpty())
                        {
                            if (excluding.Any(x => x.IsEqual(pI)))
                            {
                                continue;
                            }
                        }

                        // Same inverse seeding as AddMissingValues, so an info is looked up the
                        // same way it was when added there.
                        bool parIsInstance = !pI.Instance;
                        Parameter p = ParameterInfo.GetParameterInstanceOrType(eI.Element, pI, ref parIsInstance);
                        // Grouping names are skipped because their cells come from ElementInfoCS,
                        // and a parameter no longer found leaves its cell as it was.
                        if (p != null && !GlobalConstantsBid.BidGroupingParameters.Contains(pI.Name))
                        {
                            AddValue(r, pI.Name, eI.Element, p);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does what RefillElementInfosAndSelectedParametersValues does for every writable row with
        /// a live element, with no element filter and no exclusions; each row has its own try, so a
        /// failure ends only that row's remaining reads.
        /// </summary>
        public static void RefillAllElementInfosAndSelectedParametersValues(ref DataTable dataTable)
        {
            try
            {
                if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow r in dataTable.Rows)
                    {
                        try
                        {
                            var elementInfoForUpdate = r[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            if (elementInfoForUpdate != null && !elementInfoForUpdate.ReadOnly && elementInfoForUpdate.Element != null)
                            {
                                RefilDataRowElementInfoParameters(r, elementInfoForUpdate);

                                var parametersForExtractList = r[GlobalConstantsBid.BidBrowserField_ParameterInfoList] as List<ParameterInfo>;

                                if (parametersForExtractList != null && parametersForExtractList.Count > 0)
                                {
                                    foreach (ParameterInfo pI in parametersForExtractList)
                                    {
                                        if (pI != null)
                                        {
                                            bool parIsInstance = !pI.Instance;
                                            Parameter p = ParameterInfo.GetParameterInstanceOrType(elementInfoForUpdate.Element, pI, ref parIsInstance);
                                            if (p != null && !GlobalConstantsBid.BidGroupingParameters.Contains(pI.Name))
                                            {
                                                AddValue(r, pI.Name, elementInfoForUpdate.Element, p);
                                            }
                                        }
                                    }
                                }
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
    }


}
