/*
 * Turns a list of Revit elements, each wrapped in ElementInfoCS, into a DataTable with one row per
 * element, one typed column per parameter name, and grouping columns filled from ElementInfoCS
 * properties. Each builder works in two passes. The first walks every element's instance and type
 * parameters, filling allParameters with each name seen and narrowing commonParameters to the
 * names every element shares. The second creates columns by storage type and fills rows, inline or
 * through ProceedElement or ProceedElementNEW. Every built row holds hidden cells for the
 * ElementInfoCS and its editable-name set, and the update methods find rows through that element
 * cell and change them in place. The instance field showProgressBar, set only by the constructor,
 * decides whether instance builders show a progress window and return null on cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tallenex.Mui;
using System.Windows.Controls;
using System.Data;

using Autodesk.Revit.DB;
using FenveRex.Extentions.UniformatClasificationReader;
using NordeMex.ElementUtils;

using Tallenex.Gui.Forms;
using NordeMex.ElementExtentions;
using NordeMex.Global;
using FenveRex.Extentions.BIDGUI.BidDataTableBuilder;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Common.Openings;
using NordeMex.GlobalConstants;


namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The instance builders read showProgressBar and are reached through the constructor. The
    /// static members work only on their arguments, so they can change a table produced by any
    /// instance.
    /// </summary>
    public class ElementsToDataTable
    {
        /// <summary>
        /// When false, the window is never shown and every final return-null check is skipped, so a
        /// table comes back even if the shared cancel flag is still set.
        /// </summary>
        bool showProgressBar;
        /// <summary>
        /// Reads values only for the parameters in initialParameters, but collects the names of
        /// every visible instance and type parameter so each name gets a column and takes part in
        /// commonParameters. The first pass resolves each requested parameter once per element and
        /// stores it by UniqueId. The second pass hands those stored parameters to
        /// ProceedElementNEW, so no requested value is looked up twice. The method returns null on
        /// cancel and rethrows errors that escape the per-element handlers. The three ref
        /// dictionaries are replaced, and the values the caller passed in are ignored.
        /// </summary>
        public DataTable BuildTableBySelectedParametersWithAllParametersExtraction(List<ElementInfoCS> elements, List<ParameterInfo> initialParameters, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters,
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool BidGroupingInTable, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            bool addHiddenParameter = false;
            // Set by the first element that reaches the narrowing step. An element that throws
            // before that step does not seed commonParameters, and the next element that gets
            // through does.
            bool commonParametersSet = false;

            // The new dictionaries are assigned through ref at once, so the caller's variables
            // already point at them if the method throws later.
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            // Columns are added in a fixed order: element, editable names, read names, grouping
            // columns, then parameter columns. Later additions check for existing names, so an
            // earlier column keeps its type when names collide.
            DataTable dt = new DataTable();
            try
            {
                //Element column
                dt.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
                // hiddenColumns is the caller's set and is changed in place. A null set throws
                // here, and the exception reaches the caller through the rethrow below.
                hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
                //--------------
                dt.Columns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName, typeof(HashSet<string>));
                // Each row's cell in this column holds its own HashSet<string>. AddMissingValues
                // and SetHidParameters extend it later, so it must stay a HashSet<string> and not
                // a copy in another form.
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);

                // Only this builder adds the read-names column. AddMissingValues uses it to skip
                // parameters already read, and SetHidParameters touches it only when the column
                // exists, so tables from the other builders never track read names.
                dt.Columns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ReadParameterNames, typeof(HashSet<string>));
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ReadParameterNames);

                // The Type entry is added even when addBidGouping is false, and the fixed grouping
                // entries follow when it is true. The dictionary was created just above, so none
                // of these Add calls can meet an existing key.
                AddBIDGroupingParameters(allParameters, addBidGouping);
                // groupingFields gets a new dictionary on each call, built separately from
                // allParameters. The value passed in through ref is never read.
                groupingFields = GetHidenGroupingFieldParameterInfoRefactor();

                // The window set up here is hidden in the finally block below, so it closes
                // whether the method returns, cancels or throws.
                if (showProgressBar)
                {
                    Progress.Show(true);
                    Progress.ProgressMargue();
                    Progress.ShowCancelButton();
                }

                // One list is reused for every element and cleared at the start of each. It holds
                // only the current element's names while that element is narrowed against
                // commonParameters.
                List<string> elementParameterNames = new List<string>();

                // Grouping columns are added before any parameter column. The parameter-column
                // loop checks Contains first, so a parameter whose name matches a grouping column
                // never gets a second column.
                AddGroupingColumns(dt);
                // Maps element UniqueId to the requested parameters found on that element, each
                // paired with the flag saying whether it came from the instance. This is the only
                // value source for the rows filled in the second pass.
                Dictionary<string, List<Tuple<Parameter, bool>>> parameterValuesAndInstance = new Dictionary<string, List<Tuple<Parameter, bool>>>();
                // Maps element UniqueId to the definition names of the requested parameters found
                // on that element. ProceedElementNEW later stores the set as the row's read-names
                // cell.
                Dictionary<string, HashSet<string>> parameterName = new Dictionary<string, HashSet<string>>();
                // Cache from the grouping key built below to the visible parameter names recorded
                // for the first element that produced that key.
                Dictionary<string, List<string>> parameterDatatRow = new Dictionary<string, List<string>>();

                // First pass: parameter names and requested values are gathered for every element,
                // and no row is written yet.
                foreach (ElementInfoCS e in elements)
                {
                    try
                    {
                        // An element listed twice shares one entry, so its requested parameters
                        // are appended twice. ProceedElementNEW keeps only the first per name, so
                        // both rows get the same values.
                        if (!parameterValuesAndInstance.ContainsKey(e.Element.UniqueId))
                        {
                            parameterValuesAndInstance.Add(e.Element.UniqueId, new List<Tuple<Parameter, bool>>());
                            parameterName.Add(e.Element.UniqueId, new HashSet<string>());
                        }

                        elementParameterNames.Clear();

                        // The grouping names are added before any parameter name, so an element
                        // with no parameters still keeps the grouping keys in commonParameters.
                        if (addBidGouping)
                        {
                            // The grouping names are put into every element's name list so that
                            // the grouping entries survive the intersection in commonParameters.
                            elementParameterNames.AddRange(GlobalConstantsBid.BidGroupingParameters);
                        }

                        // Only these requested parameters are resolved for values. The parameter
                        // sets walked further down supply column names only.
                        foreach (var pi in initialParameters)
                        {
                            // A requested parameter with a hidden name is neither read nor
                            // registered here. The instance and type walks below skip hidden names
                            // too, so it gets no column from this element.
                            if (!hiddenParameters.Contains(pi.Name))
                            {
                                bool isParameterInstance = pi.Instance;
                                // The call can change isParameterInstance through ref, once it
                                // finds whether the value came from the instance or from its type.
                                // The changed flag is the one stored with the parameter.
                                Parameter p = ParameterInfo.GetParameterInstanceOrType(e.Element, pi, ref isParameterInstance);
                                // A requested parameter the element lacks is skipped for this
                                // element. The element still gets a row, and the cell stays
                                // DBNull.
                                if (p != null)
                                {
                                    // The entry is stored under the definition name but keeps the
                                    // requested ParameterInfo, so that object's settings decide
                                    // the column type later. Both names are checked so that a
                                    // parameter already registered under either name is not added
                                    // twice.
                                    if (!allParameters.ContainsKey(pi.Name) && !allParameters.ContainsKey(p.Definition.Name))
                                    {
                                        allParameters.Add(p.Definition.Name, pi);
                                    }

                                    // The element was registered above, so this key is already
                                    // present. The check guards against an entry that is missing
                                    // for this element.
                                    if (parameterValuesAndInstance.ContainsKey(e.Element.UniqueId))
                                    {
                                        parameterValuesAndInstance[e.Element.UniqueId].Add(new Tuple<Parameter, bool>(p, isParameterInstance));
                                        parameterName[e.Element.UniqueId].Add(p.Definition.Name);
                                    }
                                }
                            }
                        }

                        try
                        {
                            // Rows that share this key reuse one cached list of visible parameter
                            // names, so the parameter sets of each family type are walked only
                            // once. The key is family, type, category and document text, then the
                            // assembly instance id, the group id and the parameter count, all
                            // joined with no separator. For example,
                            // "Doors:900x2100:Doors:Model.rvt" for an element in no assembly (-1),
                            // with group id 7 and 42 parameters, gives
                            // "Doors:900x2100:Doors:Model.rvt-1742".
                            string groupingFieldsId = e.FamilyAndTypeAndCategoryAndDocument + e.Element.AssemblyInstanceId.IntegerValue + GroupUtils.GetGroupID(e.Element).IntegerValue;
                            try
                            {
                                // The parameter count is added so that two instances of one type
                                // with different parameter sets do not share a cached name list.
                                // If the count cannot be read, the key is left without it.
                                groupingFieldsId = groupingFieldsId + ParameterUtils.ParametersSet(e.Element).Size;
                            }
                            catch
                            {
                            }

                            // On a cache miss, the element's own instance and type parameter sets
                            // are walked once and the visible names are saved under the key. Every
                            // later element with the same key takes the else branch and reuses
                            // those names without walking its parameters.
                            if (!parameterDatatRow.ContainsKey(groupingFieldsId))
                            {
                                // The list is created before the walk. If the walk throws part
                                // way, the partial list stays in the cache, and later elements
                                // with this key reuse it.
                                parameterDatatRow.Add(groupingFieldsId, new List<string>());

                                foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                                {
                                    if (!hiddenParameters.Contains(p.Definition.Name))
                                    {
                                        // A name already present keeps its first ParameterInfo,
                                        // whether that came from a requested parameter, a grouping
                                        // entry or an earlier element. Only new names are
                                        // registered.
                                        if (!allParameters.ContainsKey(p.Definition.Name))
                                        {
                                            // addHiddenParameter is always false here, so only
                                            // visible parameters are added, plus hidden ones whose
                                            // names start with the make-visible prefix.
                                            if (!addHiddenParameter)
                                            {
                                                if (!ParameterUtils.IsParameterHidden(p.Definition))
                                                {
                                                    // An instance parameter seen first here is
                                                    // registered with the instance flag set.
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                }
                                                else if(p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                                {
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                }
                                            }
                                            else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                            else
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }

                                        }
                                        // Only the names added to elementParameterNames and to the
                                        // cache take part in commonParameters. Hidden parameters
                                        // without the prefix are left out of both.
                                        if (!addHiddenParameter)
                                        {
                                            // The name is listed for narrowing even when
                                            // allParameters already had it, because
                                            // commonParameters is narrowed per element and not per
                                            // newly registered name.
                                            if (!ParameterUtils.IsParameterHidden(p.Definition))
                                            {
                                                elementParameterNames.Add(p.Definition.Name);
                                                parameterDatatRow[groupingFieldsId].Add(p.Definition.Name);
                                            }
                                            else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                            {
                                                elementParameterNames.Add(p.Definition.Name);
                                                parameterDatatRow[groupingFieldsId].Add(p.Definition.Name);
                                            }
                                        }

                                    }
                                }

                                // Type parameters are merged after instance parameters. When a
                                // name is already present from the instance, the instance entry in
                                // allParameters is kept.
                                ElementId elementTypeId = e.Element.GetTypeId();
                                Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
                                // When no type element is found, the cached list holds the
                                // instance names only, and every element sharing the key is
                                // narrowed with that shorter list.
                                if (elementType != null)
                                {
                                    // Type parameters are walked after instance parameters, so a
                                    // name present on both is listed twice. The list then holds a
                                    // duplicate, which affects nothing but lookup time.
                                    foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                                    {
                                        if (!hiddenParameters.Contains(p.Definition.Name))
                                        {
                                            if (!allParameters.ContainsKey(p.Definition.Name))
                                            {
                                                if (!addHiddenParameter)
                                                {
                                                    if (!ParameterUtils.IsParameterHidden(p.Definition))
                                                    {
                                                        // A type parameter seen first here is registered as
                                                        // non-instance, so its column is treated as a type
                                                        // value.
                                                        allParameters.Add(p.Definition.Name, new ParameterInfo(p));
                                                    }
                                                    else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                                    {
                                                        allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                    }
                                                }
                                                else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                                {
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                }
                                                else
                                                {
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p));
                                                }
                                            }

                                            if (!addHiddenParameter)
                                            {
                                                if (!ParameterUtils.IsParameterHidden(p.Definition))
                                                {
                                                    elementParameterNames.Add(p.Definition.Name);
                                                    parameterDatatRow[groupingFieldsId].Add(p.Definition.Name);
                                                }
                                                else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                                {
                                                    elementParameterNames.Add(p.Definition.Name);
                                                    parameterDatatRow[groupingFieldsId].Add(p.Definition.Name);
                                                }
                                            }

                                        }
                                    }


                                }
                            }
                            else
                            {
                                // This is a cache hit. The names recorded for the first element
                                // with this key are copied in, so the common-parameter narrowing
                                // below treats this element like that one. Nothing new is added to
                                // allParameters on this path.
                                if (parameterDatatRow[groupingFieldsId] != null)
                                {
                                    elementParameterNames.AddRange(parameterDatatRow[groupingFieldsId]);
                                }
                            }
                        }
                        catch
                        {
                        }


                        // The first element seeds commonParameters with everything collected so
                        // far, including the Type and grouping entries. Each later element then
                        // removes any key that is not in its own name list. Example: if element 1
                        // has {A, B, C} and element 2 has {B, C, D}, commonParameters ends as {B,
                        // C} plus whatever grouping names both lists carry.
                        if (!commonParametersSet)
                        {
                            // Seeding copies the whole of allParameters. At this point that holds
                            // the Type and grouping entries, the requested parameters and this
                            // element's visible names, so the first element starts the
                            // intersection.
                            foreach (string k in allParameters.Keys.ToList())
                            {
                                commonParameters.Add(k, allParameters[k]);
                            }
                            commonParametersSet = true;
                        }
                        else
                        {
                            // The key list is copied with ToList first, so keys can be removed
                            // from commonParameters while looping over them.
                            foreach (string k in commonParameters.Keys.ToList())
                            {
                                // List.Contains is a linear scan. Each later element therefore
                                // costs the number of common keys times the length of its own name
                                // list.
                                if (!elementParameterNames.Contains(k))
                                {
                                    commonParameters.Remove(k);
                                }
                            }
                        }

                        // Cancellation is checked once per element. On cancel, the method returns
                        // null below and no columns are built.
                        if (showProgressBar && Progress.WasTerminatedByUser)
                            break;
                    }
                    catch (Exception ex)
                    {
                        // A failing element is logged and skipped. Names it added to allParameters
                        // before the failure still get columns, but it never narrows
                        // commonParameters.
                        DebugUtils.WriteLine(" BuildTable. Wrong Element  ", ex);
                    }
                }

                // Callers must handle a null result, which means the user cancelled.
                if (showProgressBar && Progress.WasTerminatedByUser)
                    return null;


                //----------------------------

                //Create Columns by allParameters
                foreach (ParameterInfo pi in allParameters.Values)
                {
                    try
                    {
                        // An entry with an empty or null name gets no column, so values read under
                        // that name have nowhere to go.
                        if (!string.IsNullOrEmpty(pi.Name))
                            if (!dt.Columns.Contains(pi.Name))
                            {
                                StorageType stype = pi.StorageType;
                                // Storage types other than the four listed, such as None, get no
                                // column. ProceedElementNEW also writes nothing for them, so such
                                // parameters are absent from the table.
                                switch (stype)
                                {
                                    default:
                                        break;
                                    // VIEW_DISCIPLINE gets a string column because the row stores
                                    // either the ViewDiscipline name or the raw number text, as
                                    // done in ProceedElementNEW.
                                    case StorageType.Integer:
                                        if (pi.BuiltinParam == BuiltInParameter.VIEW_DISCIPLINE)
                                        {
                                            dt.Columns.Add(pi.Name, typeof(string));
                                            break;
                                        }
                                        else if (pi.ParameterType == ParameterType.YesNo)
                                        {
                                            // Yes/No integers get bool columns to match the true
                                            // or false value that ProceedElementNEW writes for
                                            // them.
                                            dt.Columns.Add(pi.Name, typeof(bool));
                                            break;
                                        }
                                        else
                                        {
                                            // Any other integer parameter gets an int column,
                                            // including ids and enum-backed values that are not
                                            // VIEW_DISCIPLINE.
                                            dt.Columns.Add(pi.Name, typeof(int));
                                            break;
                                        }
                                    case StorageType.Double:
                                        // Double columns receive the value after MyUnit
                                        // conversion, not the raw API value.
                                        dt.Columns.Add(pi.Name, typeof(double));
                                        break;
                                    case StorageType.String:
                                        dt.Columns.Add(pi.Name, typeof(string));
                                        break;
                                    // ElementId parameters are shown as the name of the referenced
                                    // element or category, so the column is a string column.
                                    case StorageType.ElementId:
                                        dt.Columns.Add(pi.Name, typeof(string));
                                        break;
                                }
                            }
                    }
                    catch (DuplicateNameException)
                    {
                    }
                }


                //Add Values to Data Table
                int rowCounter = 0;

                // Second pass: one row per element, in list order, built from the parameters
                // stored in the first pass.
                foreach (ElementInfoCS e in elements)
                {
                    try
                    {
                        // The row takes its values from the parameters collected in the first
                        // pass, not from a fresh read of the element. An element with no entry
                        // here throws KeyNotFoundException; that element is logged and gets no
                        // row.
                        ProceedElementNEW(hiddenParameters, BidGroupingInTable, e, parameterValuesAndInstance[e.Element.UniqueId], parameterName[e.Element.UniqueId], ref dt, ref rowCounter, null);
                        // This check does not test showProgressBar, so a cancel flag left set by
                        // an earlier run also stops the loop.
                        if (Progress.WasTerminatedByUser)
                            break;
                    }
                    catch (Exception ex)
                    {
                        // A failing element is logged and gets no row. The loop goes on with the
                        // next element, so the table can have fewer rows than elements.
                        DebugUtils.WriteLine(" BuildTable. Wrong Element1  ", ex);
                    }

                }

            }
            catch (Exception)
            {
                // Any error outside the per-element handlers is passed on to the caller. The
                // finally block still hides the progress window.
                throw;
            }
            finally
            {
                // Progress.Hide runs on success, cancel and error alike. It is guarded by the same
                // flag that guarded Show.
                if (showProgressBar)
                    Progress.Hide(true);
            }

            // A cancel during the second pass also returns null, so rows built before the cancel
            // are discarded with the table.
            if (showProgressBar && Progress.WasTerminatedByUser)
                return null;

            // The caller receives the table together with the replaced allParameters,
            // commonParameters and groupingFields, all filled by this call.
            return dt;
        }

        /// <summary>
        /// Rewrites in place the row whose ElementInfoCS has the same FullId as el. Only the
        /// parameters in selectedParameters are read again; other parameter cells keep their old
        /// values, while the grouping cells are all refilled.
        /// </summary>
        public static void UpdateDataBySelectedParametersList(Element el, List<ParameterInfo> selectedParameters, ref DataTable dt, Action<ElementInfoCS> AdditionalInfoCollector)
        {
            // Tables without the element and parameter-name columns were not built by this class
            // and are left unchanged.
            if (dt.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) && dt.Columns.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                // The fresh wrapper is built even when no row matches, in which case the table is
                // left unchanged.
                ElementInfoCS eNew = new ElementInfoCS(el, true);
                if (AdditionalInfoCollector != null)
                {
                    // The collector runs before FullId is read, so whatever it sets can affect the
                    // match.
                    AdditionalInfoCollector(eNew);
                }

                // FullId is the only match key, and no other field of the element is compared.
                String idNew = eNew.FullId;

                // The loop does not stop at the first match, so every row with this FullId is
                // rewritten. Rows are changed while dt.Rows is enumerated, and ProceedElementNEW
                // adds no row when it is given one.
                foreach (DataRow dr in dt.Rows)
                {
                    ElementInfoCS e = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                    if (AdditionalInfoCollector != null)
                    {
                        // The collector is also called for every existing row, matching or not,
                        // and it is called before the null check, so it may receive null.
                        AdditionalInfoCollector(e);
                    }
                    if (e != null)
                        if (e.FullId == idNew)
                        {

                            // rowCounter only feeds ProceedElementNEW and is dropped after the
                            // call.
                            int rowCounter = 0; // new rowCounter

                            List<Tuple<Parameter, bool>> elementParameters = new List<Tuple<Parameter, bool>>();
                            HashSet<string> readParameterNames = new HashSet<string>();

                            // Every selected parameter found on the element is read. No
                            // hidden-name filter is applied here, and ProceedElementNEW receives
                            // null for hiddenParameters.
                            foreach (var pi in selectedParameters)
                            {
                                bool isInstance = pi.Instance;
                                // isInstance can change through ref as in the first builder, and
                                // the changed value decides whether the name becomes editable.
                                var p = ParameterInfo.GetParameterInstanceOrType(el, pi, ref isInstance);
                                if (p != null)
                                {
                                    elementParameters.Add(new Tuple<Parameter, bool>(p, isInstance));
                                    // The read set starts empty here. After the update, the row's
                                    // read set holds only the selected names plus the Type caption
                                    // and replaces the set built earlier. The editable set is
                                    // replaced the same way.
                                    readParameterNames.Add(p.Definition.Name);
                                }
                            }

                            // A fresh ElementInfoCS is passed in and replaces the object held in
                            // the row. Grouping cells are always refilled because
                            // BidGroupingInTable is true here.
                            ProceedElementNEW(null, true, eNew, elementParameters, readParameterNames, ref dt, ref rowCounter, dr);
                        }
                }

            }



        }

        /// <summary>
        /// Fills one row from a list of parameters that were already resolved. When row is null, a
        /// new row is created and appended; otherwise the given row is overwritten in place and not
        /// added again. rowCounter is only incremented.
        /// </summary>
        public static void ProceedElementNEW(HashSet<string> hiddenParameters, bool BidGroupingInTable, ElementInfoCS e, List<Tuple<Parameter, bool>> elementParameters, HashSet<string> readParameterNames,
       ref DataTable dt, ref int rowCounter, DataRow row = null)
        {

            // isNewRow decides both whether a row is created and whether it is appended at the
            // end.
            bool isNewRow = row == null;

            // A null hiddenParameters means nothing is hidden.
            if (hiddenParameters == null)
            {
                hiddenParameters = new HashSet<string>();
            }

            // Built from scratch on each call, so an existing row's editable set is replaced, not
            // extended.
            HashSet<string> parameterNames = new HashSet<string>();
            // Keyed by definition name. The first tuple for a name wins, so earlier entries in
            // elementParameters take precedence over later ones with the same name.
            Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();

            // A null list is allowed and gives a row with only the element, the name sets and the
            // grouping cells.
            if (elementParameters != null)
            {
                foreach (var tupel in elementParameters)
                {
                    var p = tupel.Item1;
                    // The hidden-name filter is applied again here. A list built without
                    // filtering, as in UpdateDataBySelectedParametersList, still passes through
                    // because that caller gives null, which became an empty set.
                    if (!hiddenParameters.Contains(p.Definition.Name))
                        if (!parameterValues.ContainsKey(p.Definition.Name))
                        {
                            parameterValues.Add(p.Definition.Name, p);

                            // Only writable instance parameters go into the editable-name set,
                            // which the row keeps as the list of names that may be written back.
                            // Type parameters and read-only ones are read but not editable.
                            if (!p.IsReadOnly && tupel.Item2)
                            {
                                parameterNames.Add(p.Definition.Name);
                            }
                        }
                }
            }

            //fill element values
            //--------------------

            rowCounter++;

            // A new row stays detached until the final Add. A failure that escapes before then
            // leaves the table without the row.
            if (isNewRow)
                row = dt.NewRow();

            // AddValue is used for the bookkeeping cells too, so a table lacking one of these
            // columns simply does not get that cell.
            AddValue(ref row, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, e);
            // The localized Type caption is always put into both the editable and the read sets,
            // so the Type column counts as editable for every row.
            parameterNames.Add(Localization.GetString("globalCaptionType"));
            // The set object is stored as it is, so removals made in the catch further down still
            // show up in the row's cell.
            AddValue(ref row, GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName, parameterNames);
            readParameterNames.Add(Localization.GetString("globalCaptionType"));
            // readParameterNames is the caller's set. It is changed and stored in the row as it
            // is, not copied.
            AddValue(ref row, GlobalConstantsBid.ZALTEZAElementHIDParameters_ReadParameterNames, readParameterNames);

            // Grouping cells are filled from the ElementInfoCS properties, not from model
            // parameters. AddValue skips any column the table does not have.
            if (BidGroupingInTable)
            {
                // The ElementInfoCS property reads and e.Element.Name are evaluated outside any
                // try. A throw here leaves the method, and for a new row no row is added.
                AddValue(ref row, GlobalConstantsBid.ColumnName_Type, e.Element.Name);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Document, e.Document);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Id, e.Id);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Category, e.Category);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Phase, e.Phase);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Family, e.Family);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Type_Mark, e.TypeMark);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Level, e.Level);

                // Department and the room, space and zone values come from ElementInfoCS and not
                // from the element's parameters, so they show what InitalizeFieldsByGroups or the
                // constructor stored.
                AddValue(ref row, GlobalConstantsBid.ColumnName_Department, e.Department);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Room_Name, e.RoomName);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Room_Number, e.RoomNumber);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Functionality, e.Functionality);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Category, e.HostCategory);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Family, e.HostFamily);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type, e.HostType);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Mark, e.HostMark);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_Mark, e.HostTypeMark);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Keynote, e.HostTypeKeyNote);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Comments, e.HostComments);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_ID, e.HostID);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_Description, e.HostTypeDescription);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_FireRating, e.HostTypeFireRating);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, e.HostTypeAssemblyCode);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, e.HostTypeAssemblyDescription);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, e.HostTypeManufacturer);

                // System and assembly cells follow the same rule: AddValue skips any column the
                // table lacks.
                AddValue(ref row, GlobalConstantsBid.ColumnName_System_Name, e.SystemName);
                AddValue(ref row, GlobalConstantsBid.ColumnName_System_Type, e.SystemType);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Space_Name, e.SpaceName);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Space_Number, e.SpaceNumber);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Zone_Name, e.ZoneName);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_Category, e.AssemblyCategory);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_ID, e.AssemblyID);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_Mark, e.AssemblyMark);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_Family, e.AssemblyFamily);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_Type, e.AssemblyType);


                // These are kept in a separate try so that a failure in GetNestLevel or in the BID
                // properties does not stop the parameter values below.
                try
                {
                    AddValue(ref row, GlobalConstantsBid.ColumnName_BID_Keynote, e.BID_Keynote);
                    AddValue(ref row, GlobalConstantsBid.ColumnName_BID_Phase, e.BID_Phase);
                    AddValue(ref row, GlobalConstantsBid.ColumnName_NestLevel, e.Element.GetNestLevel());
                }
                catch
                {
                }
            }


            //fill parameter values
            //--------------------
            if (parameterValues != null)
            {
                // Parameter values are written after the grouping cells, so a name that is not in
                // BidGroupingParameters but matches a grouping column overwrites that cell.
                foreach (var p in parameterValues.Values)
                {
                    // AddValue swallows its own write failures, so a value that fails to store
                    // stays in the editable set. Only failures outside AddValue reach the catch
                    // below: reading the value, the As call, elementid.Name, or the direct indexer
                    // writes for VIEW_DISCIPLINE.
                    try
                    {
                        // Grouping parameters are skipped because their cells were already filled
                        // from ElementInfoCS above.
                        if (!GlobalConstantsBid.BidGroupingParameters.Contains(p.Definition.Name))
                        {
                            StorageType stype = p.StorageType;
                            switch (stype)
                            {
                                default:
                                    break;
                                case StorageType.Integer:
                                    // The As<InternalDefinition>() call fails for shared or
                                    // project parameters that are not built-in definitions. That
                                    // failure goes to the catch below and removes the name from
                                    // the editable set.
                                    if (p.Definition.As<InternalDefinition>().BuiltInParameter == BuiltInParameter.VIEW_DISCIPLINE)
                                    {
                                        // The stored integer is read once and then written either
                                        // as a ViewDiscipline value or as its decimal text, for
                                        // example "5" if 5 is not a defined member.
                                        int value = p.AsInteger();
                                        // Integers that are not a ViewDiscipline member are
                                        // written as plain number text instead of an enum.
                                        if (Enum.IsDefined(typeof(ViewDiscipline), value))
                                        {
                                            // The indexer is used here instead of AddValue, so a
                                            // failed write goes to the catch below and removes the
                                            // name from the editable set.
                                            row[p.Definition.Name] = (ViewDiscipline)value;
                                        }
                                        else
                                        {
                                            row[p.Definition.Name] = value.ToString();
                                        }
                                    }
                                    else if (p.Definition.ParameterType == ParameterType.YesNo)
                                    {
                                        // Any positive stored integer counts as Yes, and 0 or a
                                        // negative value counts as No.
                                        AddValue(ref row, p.Definition.Name, p.AsInteger() > 0 ? true : false);
                                    }
                                    else
                                    {
                                        // Any other integer is written as it is. The column type
                                        // decides whether the write succeeds, and AddValue logs a
                                        // mismatch.
                                        AddValue(ref row, p.Definition.Name, p.AsInteger());
                                    }


                                    break;
                                case StorageType.Double:
                                    // The double passes through MyUnit before it is written, so
                                    // the cell holds the converted and rounded value, not the
                                    // internal API number.
                                    AddValue(ref row, p.Definition.Name, MyUnit.CovertFromApiWithRounding(p));
                                    break;
                                case StorageType.String:
                                    // AsString can give null for an empty string parameter. The
                                    // cell then receives that null through AddValue.
                                    AddValue(ref row, p.Definition.Name, p.AsString());
                                    break;
                                case StorageType.ElementId:
                                    // AsElementId is called only for ElementId storage. The three
                                    // branches below handle an element id, a negative
                                    // category-style id and InvalidElementId.
                                    ElementId id = p.AsElementId();
                                    // A non-negative id is an element in the same document and is
                                    // shown by its name. A negative id other than InvalidElementId
                                    // (-1) is treated as a built-in category id.
                                    if (id != null && id.IntegerValue >= 0)
                                    {
                                        //ischem Element
                                        Element elementid = CollectorUtils.GetElement(e.Element.Document, id);
                                        // If the id resolves to no element, the Name access throws
                                        // and the catch below drops the parameter from the
                                        // editable set.
                                        AddValue(ref row, p.Definition.Name, elementid.Name);
                                    }
                                    else
                                    {
                                        // Example: an id of -5 goes to the category lookup, while
                                        // InvalidElementId (-1) writes an empty string straight
                                        // away.
                                        if (id != ElementId.InvalidElementId)
                                        {
                                            //ischem Category
                                            try
                                            {
                                                // Any failure or null result in the category lookup
                                                // writes an empty string, so ElementId cells never
                                                // stay DBNull once this branch runs.
                                                Category c = CollectorUtils.GetCategory(e.Element.Document, id.IntegerValue);
                                                if (c != null)
                                                {
                                                    AddValue(ref row, p.Definition.Name, c.Name);
                                                }
                                                else
                                                {
                                                    // A category id that does not resolve is written as
                                                    // an empty string, not left as DBNull.
                                                    AddValue(ref row, p.Definition.Name, "");
                                                }
                                            }
                                            catch
                                            {
                                                AddValue(ref row, p.Definition.Name, "");
                                            }
                                        }
                                        else
                                        {
                                            AddValue(ref row, p.Definition.Name, "");
                                        }
                                    }
                                    break;
                            }
                        }

                    }
                    catch (Exception)
                    {
                        // A value that could not be written is removed from the editable set so it
                        // is never written back from this row. It stays in the read set.
                        parameterNames.Remove(p.Definition.Name);
                    }
                }
            }

            // Rows passed in by the caller already belong to the table, and adding them again
            // would throw.
            if (isNewRow)
                dt.Rows.Add(row);
        }

        /// <summary>
        /// Reads into each row the selected parameters that the row has not read yet, and extends
        /// the row's editable and read sets to match. Parameters already in the read set are not
        /// read again. Every error is swallowed per parameter, per row and overall, so the table is
        /// left partly updated when something fails.
        /// </summary>
        public static void AddMissingValues(List<ParameterInfo> selectedParametersInfoList, ref DataTable dataTable)
        {
            // The outer try makes the method never throw. Callers cannot tell whether any row was
            // updated.
            try
            {
                // Nothing happens for a null or empty parameter list, a null or empty table, or a
                // table without the element and parameter-name columns.
                if (selectedParametersInfoList != null && selectedParametersInfoList.Count > 0 &&
                    dataTable != null && dataTable.Rows.Count > 0 &&
                    dataTable.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) &&
                    dataTable.Columns.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
                {
                    // Rows are updated in place while dt.Rows is enumerated, and no row is added
                    // or removed, so the loop stays valid.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        try
                        {
                            // Properties for OOXML update (start)
                            HashSet<string> allParameterNames = row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName] as HashSet<string>; // Set of all parameter names which can be updated (include read only and read-write) // Naming orders: IsThisParameterReadOnly
                            HashSet<string> actualReadParameterNames = row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ReadParameterNames] as HashSet<string>; // Set of all parameter names which has been read (include read only and read-write)
                            // Properties for OOXML update (end)

                            ElementInfoCS e = row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                            // Rows with no ElementInfoCS, or with a wrapper whose Element is null,
                            // are skipped, and their sets are left alone.
                            if (e != null && e.Element != null)
                            {
                                foreach (var pi in selectedParametersInfoList)
                                {
                                    try
                                    {
                                        // Example: with a read set holding Width and the Type
                                        // caption, and Width and Height selected, only Height is
                                        // read. A row with no read set reads both.
                                        if (pi != null)
                                            if (actualReadParameterNames == null || (actualReadParameterNames != null && !actualReadParameterNames.Contains(pi.Name)))
                                            {
                                                bool isParameterInstance = pi.Instance;
                                                var p = ParameterInfo.GetParameterInstanceOrType(e.Element, pi, ref isParameterInstance);
                                                // A selected parameter the element lacks adds
                                                // nothing to either set, so a later call tries it
                                                // again.
                                                if (p != null)
                                                {
                                                    // A row without an editable set gets a new one here.
                                                    // It is written back to the row after the parameter
                                                    // loop.
                                                    if (allParameterNames == null)
                                                    {
                                                        allParameterNames = new HashSet<string>();
                                                    }
                                                    // The same rule as when the row was built: only
                                                    // writable instance parameters become editable.
                                                    if (!p.IsReadOnly && isParameterInstance)
                                                    {
                                                        // The name added is pi.Name, the requested name, and
                                                        // the cell below is written under the same name. The
                                                        // definition name plays no part in this method.
                                                        allParameterNames.Add(pi.Name);
                                                    }

                                                    if (actualReadParameterNames == null)
                                                    {
                                                        actualReadParameterNames = new HashSet<string>();
                                                    }
                                                    // The name is recorded as read before its value is
                                                    // written, so a write that throws still leaves it in
                                                    // the read set, and later calls skip it.
                                                    actualReadParameterNames.Add(pi.Name);

                                                    // Grouping parameters are added to the read set but
                                                    // their cells are left alone, because they are
                                                    // filled from ElementInfoCS.
                                                    if (!GlobalConstantsBid.BidGroupingParameters.Contains(pi.Name))
                                                    {
                                                        StorageType stype = p.StorageType;
                                                        switch (stype)
                                                        {
                                                            // Unlike ProceedElementNEW, there is no
                                                            // VIEW_DISCIPLINE branch here, so that parameter is
                                                            // written as an integer into its column.
                                                            case StorageType.Integer:
                                                                if (p.Definition.ParameterType == ParameterType.YesNo)
                                                                {
                                                                    // Direct indexer writes throw for a missing column
                                                                    // or a value the column cannot hold. The
                                                                    // per-parameter catch then swallows the failure, and
                                                                    // the cell keeps its old value.
                                                                    row[pi.Name] = p.AsInteger() > 0 ? true : false;
                                                                }
                                                                else
                                                                {
                                                                    row[pi.Name] = p.AsInteger();
                                                                }

                                                                break;
                                                            case StorageType.Double:
                                                                // Doubles get the same MyUnit conversion as in the
                                                                // row builders, so refreshed and original cells
                                                                // match.
                                                                row[pi.Name] = MyUnit.CovertFromApiWithRounding(p);
                                                                break;
                                                            case StorageType.String:
                                                                row[pi.Name] = p.AsString();
                                                                break;
                                                            case StorageType.ElementId:
                                                                ElementId id = p.AsElementId();
                                                                if (id != null && id.IntegerValue >= 0)
                                                                {
                                                                    //ischem Element
                                                                    Element elementid = CollectorUtils.GetElement(e.Element.Document, id);
                                                                    // If the id resolves to no element, reading Name
                                                                    // throws. The per-parameter catch swallows it, and
                                                                    // the cell keeps its old value.
                                                                    row[pi.Name] = elementid.Name;
                                                                }
                                                                else
                                                                {
                                                                    if (id != ElementId.InvalidElementId)
                                                                    {
                                                                        //ischem Category
                                                                        try
                                                                        {
                                                                            Category c = CollectorUtils.GetCategory(e.Element.Document, id.IntegerValue);
                                                                            if (c != null)
                                                                            {
                                                                                row[pi.Name] = c.Name;
                                                                            }
                                                                            else
                                                                            {
                                                                                row[pi.Name] = "";
                                                                            }
                                                                        }
                                                                        catch
                                                                        {
                                                                            row[pi.Name] = "";
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        row[pi.Name] = "";
                                                                    }
                                                                }
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                    }
                                    catch
                                    {
                                    }
                                };
                                // The sets are stored back so that sets created above for rows
                                // that had none are kept. Sets that already existed were changed
                                // in place.
                                row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName] = allParameterNames;
                                // The read set is stored back even when it is unchanged, which is
                                // harmless because it is the same object.
                                row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ReadParameterNames] = actualReadParameterNames;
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
        /// showProgressBar decides whether the build methods show the progress window and whether
        /// its cancel button can stop them.
        /// </summary>
        public ElementsToDataTable(bool showProgressBar)
        {
            this.showProgressBar = showProgressBar;
        }
        /// <summary>
        /// Формирование Таблицы с параметрами элементов
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters,
            ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments)
        {
            // Builds with grouping parameters on and nothing hidden.
            return BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, true);
        }


        /// <summary>
        /// Refreshes the grouping cells of every existing row from its model element. Parameter
        /// columns are left as they are.
        /// </summary>
        public DataTable RefillDataTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, ref Dictionary<string, ParameterInfo> allParameters,
            ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, DataTable dataTableToRefill, ElementFieldGroups agregatedGroup, List<Document> linkedDocuments)
        {

            // Rows are changed in place while being enumerated, and the table keeps its row count.
            foreach (DataRow row in dataTableToRefill.Rows)
            {
                // Every row must hold an ElementInfoCS. A row with a DBNull in that column throws
                // here, and the exception is not caught.
                ElementInfoCS element = (ElementInfoCS)row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid];

                // The ElementInfoCS held by the row is updated in place and then written back into
                // the same row.
                element.InitalizeFieldsByGroups(element.Element, linkedDocuments, false, agregatedGroup);
                // Only the element cell, the Id cell and the grouping cells are written. Parameter
                // cells, the editable set and any read set stay as they were.
                FillRowByElementInfoProperties(row, element);
            }

            // The same table object passed in is returned, already changed.
            return dataTableToRefill;

        }

        // Help functions STARTIN_POINT ---------------------------------------
        private static void FillRowByElementInfoProperties(DataRow row, ElementInfoCS e)
        {
            try
            {
                // A null row or null element leaves the row untouched without any log entry.
                if (row != null && e != null)
                {
                    // The Id and element cells are written only when their columns exist. The
                    // other cells rely on SetCellValue or AddValue to skip or ignore missing
                    // columns.
                    if (row.Table.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                    {
                        // The element cell is written back so that a different ElementInfoCS
                        // passed for the row replaces the old one. In RefillDataTable it is the
                        // same object.
                        row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] = e;
                    }

                    if (row.Table.Columns.Contains(GlobalConstantsBid.ColumnName_Id))
                    {
                        // This write uses the indexer inside the outer try. A value the Id column
                        // cannot hold ends the method here, leaving every later cell unwritten.
                        row[GlobalConstantsBid.ColumnName_Id] = e.Id;
                    }

                    // e.Element.Name is read before SetCellValue runs. A throw here is caught by
                    // the outer catch and not by SetCellValue, so none of the cells after it are
                    // written.
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Type, e.Element.Name);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Document, e.Document);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Category, e.Category);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Phase, e.Phase);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Family, e.Family);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Type_Mark, e.TypeMark);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Level, e.Level);

                    SetCellValue(row, GlobalConstantsBid.ColumnName_Department, e.Department);

                    SetCellValue(row, GlobalConstantsBid.ColumnName_Room_Name, e.RoomName);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Room_Number, e.RoomNumber);

                    SetCellValue(row, GlobalConstantsBid.ColumnName_Functionality, e.Functionality);

                    SetCellValue(row, GlobalConstantsBid.ColumnName_Host_Category, e.HostCategory);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Host_Family, e.HostFamily);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Host_Type, e.HostType);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Host_Mark, e.HostMark);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Host_Type_Mark, e.HostTypeMark);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Host_Keynote, e.HostTypeKeyNote);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Host_Comments, e.HostComments);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Host_ID, e.HostID);

                    // The host-type cells go through AddValue, which logs failures, while the
                    // cells around them use SetCellValue, which drops failures without a log
                    // entry.
                    AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_Description, e.HostTypeDescription);
                    AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_FireRating, e.HostTypeFireRating);
                    AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, e.HostTypeAssemblyCode);
                    AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, e.HostTypeAssemblyDescription);
                    AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, e.HostTypeManufacturer);

                    SetCellValue(row, GlobalConstantsBid.ColumnName_System_Name, e.SystemName);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_System_Type, e.SystemType);

                    SetCellValue(row, GlobalConstantsBid.ColumnName_Space_Name, e.SpaceName);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Space_Number, e.SpaceNumber);

                    SetCellValue(row, GlobalConstantsBid.ColumnName_Zone_Name, e.ZoneName);

                    SetCellValue(row, GlobalConstantsBid.ColumnName_Assembly_Category, e.AssemblyCategory);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Assembly_ID, e.AssemblyID);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Assembly_Mark, e.AssemblyMark);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Assembly_Family, e.AssemblyFamily);
                    SetCellValue(row, GlobalConstantsBid.ColumnName_Assembly_Type, e.AssemblyType);

                    // A failure in GetNestLevel or in the BID properties is kept from stopping the
                    // other cells.
                    try
                    {
                        SetCellValue(row, GlobalConstantsBid.ColumnName_BID_Keynote, e.BID_Keynote);
                        SetCellValue(row, GlobalConstantsBid.ColumnName_BID_Phase, e.BID_Phase);
                        // NestLevel goes through AddValue because GetNestLevel does not return a
                        // string, which SetCellValue accepts only.
                        AddValue(ref row, GlobalConstantsBid.ColumnName_NestLevel, e.Element.GetNestLevel());
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Сетит значение для конкретной ячейки строки в таблице данных для Revit
        /// </summary>
        /// <param name="row">Строка таблицы реви</param>
        /// <param name="column">колонка таблицы ревит</param>
        /// <param name="value">Значение  в ячейке (строке-колонке)</param>
        public static void SetCellValue(DataRow row, string column, string value)
        {
            // A missing column or a value of the wrong type is ignored, so callers can pass any
            // column name.
            try
            {
                // The DataRow indexer throws ArgumentException for an unknown column name, and the
                // catch turns that into a silent skip.
                row[column] = value;
            }
            catch
            {
            }
        }
        // Help functions FINGER_POINT ----------------------------------------


        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns,
            ref Dictionary<string, ParameterInfo> allParameters,
            ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping)
        {
            // The full overload is given an empty hidden-parameter set.
            return BuildTable(elements, hiddenColumns, new HashSet<string>(), ref allParameters, ref commonParameters, allDocuments, addBidGouping);
        }

        /// <summary>
        /// Being virtual, this is the only BuildTable overload a derived class can override. The
        /// grouping-table path runs through it when called by this name.
        /// </summary>
        public virtual DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns,
             ref Dictionary<string, ParameterInfo> allParameters,
             ref Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments, bool addBidGouping, bool temp, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            // The empty hidden-parameter set is passed on; temp becomes BidGroupingInTable.
            return BuildTable(elements, hiddenColumns, new HashSet<string>(), ref allParameters, ref commonParameters, allDocuments, addBidGouping, temp, ref groupingFields);
        }

        /// <summary>
        /// Reads all instance and type parameters of every element, not a chosen list. It adds no
        /// grouping columns, so the grouping cells written through FillRowByElementInfoProperties
        /// only land where such columns already exist.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters,
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
            List<Document> allDocuments, bool addBidGouping)
        {
            // Set by the first element. An exception in this builder is not caught per element, so
            // any failing element ends the whole method.
            bool commonParametersSet = false;

            // Both dictionaries are replaced through ref, and whatever the caller passed in is
            // discarded.
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            DataTable dt = new DataTable();

            //Element column
            dt.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
            // The caller's hiddenColumns gains the two bookkeeping names, so a null set throws
            // here before the progress window appears.
            hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
            //--------------
            dt.Columns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName, typeof(HashSet<string>));
            hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);

            // allParameters starts with the Type entry, and with the grouping entries when asked.
            // The first element then copies all of them into commonParameters.
            AddBIDGroupingParameters(allParameters, addBidGouping);

            if (showProgressBar)
            {
                Progress.Show(true);
                Progress.ProgressMargue();
                Progress.ShowCancelButton();
            }

            // Help block STARTIN_POINT --------------

            List<string> elementParameterNames = new List<string>();

            // The loop body runs at most once because of the break at its end. The loop only
            // serves as a block that cancellation can leave early.
            while (!showProgressBar || !Progress.WasTerminatedByUser)
            {
                //Collect all parameter names

                foreach (ElementInfoCS e in elements)
                {
                    // The shared list is reset for each element, so narrowing uses only this
                    // element's names plus the grouping names added next.
                    elementParameterNames.Clear();

                    if (addBidGouping)
                    {
                        // Whatever names this call adds count as present for every element, so
                        // they survive the narrowing of commonParameters.
                        BidDataBidGroupingConstants.AddCurentElementParameters(elementParameterNames);
                    }

                    ElementId elementTypeId = e.Element.GetTypeId();
                    // isInstance is true whenever the element has a type, so instance parameters
                    // of elements without a type are recorded as non-instance.
                    bool isInstance = elementTypeId != ElementId.InvalidElementId;

                    // Instance parameters are walked first, so when a name appears on both the
                    // instance and the type, the ParameterInfo built from the instance is kept.
                    foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                    {
                        if (!hiddenParameters.Contains(p.Definition.Name))
                        {
                            if (!allParameters.ContainsKey(p.Definition.Name))
                            {
                                // No IsParameterHidden test is made in this builder. Only the
                                // caller's hiddenParameters set filters names, so hidden built-in
                                // parameters also get columns.
                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, isInstance));
                            }
                            elementParameterNames.Add(p.Definition.Name);
                        }
                    }

                    //Element Type
                    if (elementTypeId != ElementId.InvalidElementId)
                    {
                        // The type is looked up only when GetTypeId gives a valid id. An element
                        // without a type contributes instance names only.
                        Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
                        if (elementType != null)
                        {
                            foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                            {
                                if (!hiddenParameters.Contains(p.Definition.Name))
                                {
                                    if (!allParameters.ContainsKey(p.Definition.Name))
                                    {
                                        // Type parameters seen first here are registered as
                                        // non-instance.
                                        allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                    }

                                    // A name on both instance and type is listed twice, which
                                    // affects only lookup time during narrowing.
                                    elementParameterNames.Add(p.Definition.Name);
                                }
                            }
                        }
                    }

                    // The first element that reaches this point seeds commonParameters with every
                    // key gathered so far. Later elements only remove keys.
                    if (!commonParametersSet)
                    {
                        foreach (string k in allParameters.Keys.ToList())
                        {
                            commonParameters.Add(k, allParameters[k]);
                        }
                        commonParametersSet = true;
                    }
                    else
                    {
                        foreach (string k in commonParameters.Keys.ToList())
                        {
                            if (!elementParameterNames.Contains(k))
                            {
                                commonParameters.Remove(k);
                            }
                        }
                    }

                    // This break only leaves the element loop. The check after it leaves the outer
                    // block.
                    if (showProgressBar && Progress.WasTerminatedByUser)
                        break;
                }


                // The element loop's break leaves only that loop, so the cancel is checked again
                // here before any column is created.
                if (showProgressBar && Progress.WasTerminatedByUser)
                    break;

                // Help block FINGER_POINT ---------------

                //Create Columns by allParameters
                foreach (ParameterInfo pi in allParameters.Values)
                {
                    // Every entry of allParameters gets a column, including the Type and grouping
                    // entries. This builder calls no AddGroupingColumns, so these are its only
                    // grouping columns.
                    StorageType stype = pi.StorageType;
                    switch (stype)
                    {
                        default:
                            break;
                        case StorageType.Integer:
                            try
                            {
                                // Only the integer branch is guarded. A duplicate name in the
                                // double, string or ElementId branches throws out of the method.
                                if (pi.BuiltinParam == BuiltInParameter.VIEW_DISCIPLINE)
                                {
                                    dt.Columns.Add(pi.Name, typeof(string));
                                }
                                else if (pi.ParameterType == ParameterType.YesNo)
                                {
                                    dt.Columns.Add(pi.Name, typeof(bool));
                                }
                                else
                                {
                                    dt.Columns.Add(pi.Name, typeof(int));
                                }
                            }
                            catch
                            {
                            }
                            break;
                        case StorageType.Double:
                            dt.Columns.Add(pi.Name, typeof(double));
                            break;
                        case StorageType.String:
                            dt.Columns.Add(pi.Name, typeof(string));
                            break;
                        case StorageType.ElementId:
                            dt.Columns.Add(pi.Name, typeof(string));
                            break;
                    }
                }

                // One dictionary is reused for all rows and cleared per element, because only the
                // Parameter objects go into the row, not the dictionary.
                Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();

                //Add Values to Data Table
                int rowCounter = 0;

                // Second pass: each element's parameters are read again from the model, not taken
                // from the first pass.
                foreach (ElementInfoCS e in elements)
                {
                    // A new set per row, because the row keeps a reference to it.
                    HashSet<string> parameterNames = new HashSet<string>();
                    parameterValues.Clear();

                    // Instance parameters are added first. For a name on both the instance and the
                    // type, the instance value fills the cell.
                    foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                    {
                        if (!hiddenParameters.Contains(p.Definition.Name))
                            if (!parameterValues.ContainsKey(p.Definition.Name))
                            {
                                parameterValues.Add(p.Definition.Name, p);

                                // Type parameters below are never put into parameterNames, so only
                                // writable instance parameters are editable.
                                if (!p.IsReadOnly)
                                {
                                    parameterNames.Add(p.Definition.Name);
                                }
                            }
                    }

                    // Type parameters are read for their values but never marked editable.
                    ElementId elementTypeId = e.Element.GetTypeId();
                    Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
                    if (elementType != null)
                    {
                        foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                        {
                            if (!hiddenParameters.Contains(p.Definition.Name))
                                if (!parameterValues.ContainsKey(p.Definition.Name))
                                {
                                    parameterValues.Add(p.Definition.Name, p);
                                }
                        }
                    }

                    //fill element values
                    //--------------------

                    rowCounter++;

                    // The row stays detached until dt.Rows.Add below. Exceptions outside the
                    // per-parameter try leave the method with no row added for this element.
                    DataRow row = dt.NewRow();

                    // These two columns were added at the top, so the direct indexer writes cannot
                    // hit a missing column.
                    row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] = e;
                    row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName] = parameterNames;

                    // Grouping cells are filled only when grouping is on, and only into columns
                    // that already exist.
                    if (addBidGouping)
                    {
                        FillRowByElementInfoProperties(row, e);
                    }

                    //fill parameter values
                    //--------------------
                    foreach (var p in parameterValues.Values)
                    {
                        // A failure for one parameter drops only that parameter from the editable
                        // set. The rest of the row is still filled.
                        try
                        {
                            StorageType stype = p.StorageType;
                            switch (stype)
                            {
                                default:
                                    break;
                                case StorageType.Integer:
                                    try
                                    {
                                        // A failure inside the integer branch is swallowed here,
                                        // so the parameter stays in the editable set with an empty
                                        // cell.
                                        if (p.Definition.As<InternalDefinition>().BuiltInParameter == BuiltInParameter.VIEW_DISCIPLINE)
                                        {
                                            int value = p.AsInteger();
                                            if (Enum.IsDefined(typeof(ViewDiscipline), value))
                                            {
                                                row[p.Definition.Name] = (ViewDiscipline)value;
                                            }
                                            else
                                            {
                                                row[p.Definition.Name] = value.ToString();
                                            }
                                        }
                                        else if (p.Definition.ParameterType == ParameterType.YesNo)
                                        {
                                            // Yes/No values become true for any positive integer,
                                            // for example 1 gives true and 0 gives false.
                                            row[p.Definition.Name] = p.AsInteger() > 0 ? true : false;
                                        }
                                        else
                                        {
                                            row[p.Definition.Name] = p.AsInteger();
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    break;
                                case StorageType.Double:
                                    // Doubles are converted and rounded through MyUnit before
                                    // being stored in the double column.
                                    row[p.Definition.Name] = MyUnit.CovertFromApiWithRounding(p);
                                    break;
                                case StorageType.String:
                                    row[p.Definition.Name] = p.AsString();
                                    break;
                                case StorageType.ElementId:
                                    ElementId id = p.AsElementId();
                                    if (id != null && id.IntegerValue >= 0)
                                    {
                                        //ischem Element
                                        Element elementid = CollectorUtils.GetElement(e.Element.Document, id);
                                        // When the id resolves to no element, reading Name throws.
                                        // The outer per-parameter catch then removes the name, and
                                        // the cell stays DBNull.
                                        row[p.Definition.Name] = elementid.Name;
                                    }
                                    else
                                    {
                                        if (id != ElementId.InvalidElementId)
                                        {
                                            //ischem Category
                                            try
                                            {
                                                Category c = CollectorUtils.GetCategory(e.Element.Document, id.IntegerValue);
                                                if (c != null)
                                                {
                                                    row[p.Definition.Name] = c.Name;
                                                }
                                                else
                                                {
                                                    row[p.Definition.Name] = "";
                                                }
                                            }
                                            catch
                                            {
                                                row[p.Definition.Name] = "";
                                            }
                                        }
                                        else
                                        {
                                            row[p.Definition.Name] = "";
                                        }
                                    }
                                    // ElementId parameters are always removed from the editable
                                    // set after being written, because the cell holds a name, not
                                    // an id.
                                    parameterNames.Remove(p.Definition.Name);
                                    break;
                            }

                        }
                        catch (Exception)
                        {
                            parameterNames.Remove(p.Definition.Name);
                        }
                    }

                    // The row is added after every cell has been tried. Per-parameter failures
                    // only shrink the editable set, so they never cost the row.
                    dt.Rows.Add(row);

                    // The row is already added when cancellation is checked, so a cancelled table
                    // keeps the rows built before the cancel. The method still returns null.
                    if (Progress.WasTerminatedByUser)
                        break;
                }
                // This break ends the single pass of the while block after the rows are built.
                break;
            }
            // The window is hidden here and not in a finally block, so this builder closes it only
            // when it ends normally.
            if (showProgressBar)
                Progress.Hide(true);

            // A cancel returns null even though rows were already added to the discarded table.
            if (showProgressBar && Progress.WasTerminatedByUser)
                return null;

            return dt;

        }

        /// <summary>
        /// Builds the full table with grouping columns. Each element's values are read again
        /// through ProceedElement rather than taken from the first pass.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters,
            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
            List<Document> allDocuments, bool addBidGouping, bool BidGroupingInTable, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            // This flag is always false, so the branches that test it for true never run.
            var addHiddenParameter = false;
            // Set once the first element has been narrowed. An element that throws before that
            // does not seed commonParameters.
            bool commonParametersSet = false;

            // Both dictionaries are replaced through ref, and their incoming contents are ignored.
            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            DataTable dt = new DataTable();

            try
            {

                //Element column
                dt.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
                // The bookkeeping columns are added to the caller's hiddenColumns set. This
                // builder adds no read-names column.
                hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
                //--------------
                dt.Columns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName, typeof(HashSet<string>));
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);

                // The Type and optional grouping entries go into the new dictionary first, so
                // later parameters with the same names keep those entries.
                AddBIDGroupingParameters(allParameters, addBidGouping);
                // groupingFields is rebuilt on each call, independently of allParameters.
                groupingFields = GetHidenGroupingFieldParameterInfoRefactor();

                if (showProgressBar)
                {
                    Progress.Show(true);
                    Progress.ProgressMargue();
                    Progress.ShowCancelButton();
                }

                List<string> elementParameterNames = new List<string>();

                // Grouping columns are added before any parameter columns. A parameter with the
                // same name then hits DuplicateNameException and is skipped, so the grouping
                // column keeps its type.
                AddGroupingColumns(dt);

                // The loop is entered only when no cancel is pending. It runs once and is left by
                // the break at its end.
                while (!showProgressBar || !Progress.WasTerminatedByUser)
                {
                    //Collect all parameter names
                    foreach (ElementInfoCS e in elements)
                    {


                        // A per-element try here keeps a failing element from ending the first
                        // pass. The failure is logged, and the element neither seeds nor narrows
                        // commonParameters.
                        try
                        {
                            elementParameterNames.Clear();

                            if (addBidGouping)
                            {
                                BidDataBidGroupingConstants.AddCurentElementParameters(elementParameterNames);


                            }

                            // Only visible instance parameters, and hidden ones whose names start
                            // with the make-visible prefix, are registered and listed for
                            // narrowing.
                            foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                            {
                                if (!hiddenParameters.Contains(p.Definition.Name))
                                {
                                    if (!allParameters.ContainsKey(p.Definition.Name))
                                    {
                                        if (!addHiddenParameter)
                                        {
                                            if (!ParameterUtils.IsParameterHidden(p.Definition))
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                            else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                        }
                                        else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                        {
                                            allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                        }
                                        else
                                        {
                                            allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                        }

                                    }
                                    if (!addHiddenParameter)
                                    {
                                        if (!ParameterUtils.IsParameterHidden(p.Definition))
                                        {
                                            elementParameterNames.Add(p.Definition.Name);
                                        }
                                        else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                        {
                                            elementParameterNames.Add(p.Definition.Name);
                                        }
                                    }

                                }
                            }

                            // GetTypeId can give InvalidElementId. Type parameters are then
                            // skipped if the lookup below finds no element.
                            ElementId elementTypeId = e.Element.GetTypeId();
                            Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
                            if (elementType != null)
                            {
                                foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                                {
                                    if (!hiddenParameters.Contains(p.Definition.Name))
                                    {
                                        if (!allParameters.ContainsKey(p.Definition.Name))
                                        {
                                            if (!addHiddenParameter)
                                            {
                                                if (!ParameterUtils.IsParameterHidden(p.Definition))
                                                {
                                                    // When only the type has this parameter, it is
                                                    // recorded as non-instance. Hidden type parameters
                                                    // with the make-visible prefix are recorded as
                                                    // instance ones.
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                                }
                                                else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                                {
                                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                                }
                                            }
                                            else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                            }
                                            else
                                            {
                                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                            }
                                        }

                                        if (!addHiddenParameter)
                                        {
                                            if (!ParameterUtils.IsParameterHidden(p.Definition))
                                            {
                                                elementParameterNames.Add(p.Definition.Name);
                                            }
                                            else if (p.Definition.Name.StartsWith(GlobalParameters.column_MakeVisibleParamStartingString))
                                            {
                                                elementParameterNames.Add(p.Definition.Name);
                                            }
                                        }

                                    }
                                }
                            }

                            // Seeding happens once, and from then on each element only removes
                            // keys its own list lacks.
                            if (!commonParametersSet)
                            {
                                foreach (string k in allParameters.Keys.ToList())
                                {
                                    commonParameters.Add(k, allParameters[k]);
                                }
                                commonParametersSet = true;
                            }
                            else
                            {
                                foreach (string k in commonParameters.Keys.ToList())
                                {
                                    if (!elementParameterNames.Contains(k))
                                    {
                                        commonParameters.Remove(k);
                                    }
                                }
                            }

                            if (showProgressBar && Progress.WasTerminatedByUser)
                                break;
                        }
                        catch (Exception ex)
                        {
                            DebugUtils.WriteLine(" BuildTable. Wrong Element  ", ex);
                        }
                    }

                    // Cancelling in the first pass returns null before any column is created.
                    if (showProgressBar && Progress.WasTerminatedByUser)
                        break;

                    // Help block FINGER_POINT ---------------

                    //Create Columns by allParameters
                    foreach (ParameterInfo pi in allParameters.Values)
                    {
                        // DuplicateNameException is caught per entry, so a clash with a
                        // bookkeeping or grouping column skips only that one column.
                        try
                        {
                            StorageType stype = pi.StorageType;
                            switch (stype)
                            {
                                default:
                                    break;
                                case StorageType.Integer:
                                    // This builder has no VIEW_DISCIPLINE case. That parameter
                                    // gets an int column and ProceedElement writes the integer.
                                    if (pi.ParameterType == ParameterType.YesNo)
                                    {
                                        dt.Columns.Add(pi.Name, typeof(bool));
                                    }
                                    else
                                    {
                                        dt.Columns.Add(pi.Name, typeof(int));
                                    }
                                    break;
                                case StorageType.Double:
                                    dt.Columns.Add(pi.Name, typeof(double));
                                    break;
                                case StorageType.String:
                                    dt.Columns.Add(pi.Name, typeof(string));
                                    break;
                                case StorageType.ElementId:
                                    dt.Columns.Add(pi.Name, typeof(string));
                                    break;
                            }
                        }
                        catch (DuplicateNameException)
                        {
                        }
                    }

                    //Add Values to Data Table
                    int rowCounter = 0;

                    // Each element's row is built by ProceedElement, which walks the element's
                    // parameters again. The values therefore reflect the model at the time of this
                    // second pass.
                    foreach (ElementInfoCS e in elements)
                    {
                        try
                        {
                            // ProceedElement reads the parameters again and keeps no read set, so
                            // rows from this builder have no read-names column.
                            ProceedElement(hiddenParameters, BidGroupingInTable, e, ref dt, ref rowCounter, null);

                            // This check is not gated by showProgressBar. A cancel flag left set
                            // by earlier work stops the row loop, though the table is still
                            // returned when the flag is off.
                            if (Progress.WasTerminatedByUser)
                                break;
                        }
                        catch (Exception ex)
                        {
                            // A failing element is logged and gets no row, and the loop continues.
                            DebugUtils.WriteLine(" BuildTable. Wrong Element1  ", ex);
                        }
                    }

                    break;
                }

                // The window is hidden inside the try, so it closes only when the method ends
                // normally.
                if (showProgressBar)
                    Progress.Hide(true);

                if (showProgressBar && Progress.WasTerminatedByUser)
                    return null;
            }
            catch (Exception)
            {
                // The rethrow passes the original exception on unchanged.
                throw;
            }
            // The table holds one row per element that ProceedElement handled without an escaping
            // error.
            return dt;
        }

        /// <summary>
        /// Builds or refreshes one row from every visible instance and type parameter of the
        /// element. When row is null, a new row is appended; otherwise the given row is overwritten
        /// in place.
        /// </summary>
        public static void ProceedElement(HashSet<string> hiddenParameters, bool BidGroupingInTable, ElementInfoCS e,
            ref DataTable dt, ref int rowCounter, DataRow row = null)
        {
            // isNewRow decides whether a row is created here and appended at the end.
            bool isNewRow = row == null;

            // A null hiddenParameters means no name is hidden. UpdateData relies on this by
            // passing null.
            if (hiddenParameters == null)
            {
                hiddenParameters = new HashSet<string>();
            }

            // This is the editable set. Only writable instance parameters and the Type caption go
            // into it.
            HashSet<string> elementParameterNames = new HashSet<string>();
            Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();

            // Refill code from help block FINGER_POINT for necessary values
            foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
            {
                // Instance parameters come first, so a type parameter with the same name is
                // ignored.
                if (!hiddenParameters.Contains(p.Definition.Name))
                    if (!parameterValues.ContainsKey(p.Definition.Name))
                    {
                        // The first parameter for a name wins, and instance parameters come before
                        // type parameters.
                        parameterValues.Add(p.Definition.Name, p);

                        // Only writable instance parameters are marked editable.
                        if (!p.IsReadOnly)
                        {
                            elementParameterNames.Add(p.Definition.Name);
                        }
                    }
            }

            ElementId elementTypeId = e.Element.GetTypeId();
            // Type parameters are added only for names not already taken by the instance, and they
            // are never marked editable.
            Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
            if (elementType != null)
            {
                foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                {
                    if (!hiddenParameters.Contains(p.Definition.Name))
                        if (!parameterValues.ContainsKey(p.Definition.Name))
                        {
                            parameterValues.Add(p.Definition.Name, p);
                        }
                }
            }

            //fill element values
            //--------------------

            rowCounter++;

            // With a caller-supplied row, the old cell values stay wherever this call writes
            // nothing, for example columns of parameters the element no longer has.
            if (isNewRow)
                row = dt.NewRow();

            // Every cell goes through AddValue, so columns the table lacks are skipped. This lets
            // one method fill tables with or without grouping columns.
            AddValue(ref row, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, e);
            // The Type caption is always marked editable.
            elementParameterNames.Add(Localization.GetString("globalCaptionType"));
            // A new editable set replaces the row's old one. No read-names cell is written, so a
            // row that had a read set keeps it unchanged.
            AddValue(ref row, GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName, elementParameterNames);
            // Grouping cells come from ElementInfoCS and are filled only when the flag is set.
            // UpdateData always sets it.
            if (BidGroupingInTable)
            {
                AddValue(ref row, GlobalConstantsBid.ColumnName_Type, e.Element.Name);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Document, e.Document);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Id, e.Id);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Category, e.Category);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Phase, e.Phase);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Family, e.Family);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Type_Mark, e.TypeMark);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Level, e.Level);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Department, e.Department);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Room_Name, e.RoomName);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Room_Number, e.RoomNumber);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Functionality, e.Functionality);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Category, e.HostCategory);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Family, e.HostFamily);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type, e.HostType);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Mark, e.HostMark);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_Mark, e.HostTypeMark);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Keynote, e.HostTypeKeyNote);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Comments, e.HostComments);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_ID, e.HostID);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_Description, e.HostTypeDescription);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_FireRating, e.HostTypeFireRating);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, e.HostTypeAssemblyCode);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, e.HostTypeAssemblyDescription);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, e.HostTypeManufacturer);

                AddValue(ref row, GlobalConstantsBid.ColumnName_System_Name, e.SystemName);
                AddValue(ref row, GlobalConstantsBid.ColumnName_System_Type, e.SystemType);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Space_Name, e.SpaceName);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Space_Number, e.SpaceNumber);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Zone_Name, e.ZoneName);

                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_Category, e.AssemblyCategory);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_ID, e.AssemblyID);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_Mark, e.AssemblyMark);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_Family, e.AssemblyFamily);
                AddValue(ref row, GlobalConstantsBid.ColumnName_Assembly_Type, e.AssemblyType);


                // A throw from the BID properties or GetNestLevel skips only the cells after it
                // inside this small block.
                try
                {
                    AddValue(ref row, GlobalConstantsBid.ColumnName_BID_Keynote, e.BID_Keynote);
                    AddValue(ref row, GlobalConstantsBid.ColumnName_BID_Phase, e.BID_Phase);
                    AddValue(ref row, GlobalConstantsBid.ColumnName_NestLevel, e.Element.GetNestLevel());
                }
                catch
                {
                }
            }


            //fill parameter values
            //--------------------
            foreach (var p in parameterValues.Values)
            {
                // Unlike ProceedElementNEW, grouping names are not skipped here, so a model
                // parameter whose name matches a grouping column overwrites the value written
                // above.
                try
                {
                    StorageType stype = p.StorageType;
                    switch (stype)
                    {
                        default:
                            break;
                        case StorageType.Integer:
                            if (p.Definition.ParameterType == ParameterType.YesNo)
                            {
                                // Any positive integer is written as true, and zero or a negative
                                // value as false.
                                AddValue(ref row, p.Definition.Name, p.AsInteger() > 0 ? true : false);
                            }
                            else
                            {
                                AddValue(ref row, p.Definition.Name, p.AsInteger());
                            }
                            break;

                        case StorageType.Double:
                            // The double goes through MyUnit, so the cell holds the converted,
                            // rounded value.
                            AddValue(ref row, p.Definition.Name, MyUnit.CovertFromApiWithRounding(p));
                            break;
                        case StorageType.String:
                            AddValue(ref row, p.Definition.Name, p.AsString());
                            break;
                        case StorageType.ElementId:
                            ElementId id = p.AsElementId();
                            if (id != null && id.IntegerValue >= 0)
                            {
                                //ischem Element
                                Element elementid = CollectorUtils.GetElement(e.Element.Document, id);
                                // An id that resolves to no element makes Name throw. The catch
                                // below then removes the name from the editable set.
                                AddValue(ref row, p.Definition.Name, elementid.Name);
                            }
                            else
                            {
                                if (id != ElementId.InvalidElementId)
                                {
                                    //ischem Category
                                    try
                                    {
                                        Category c = CollectorUtils.GetCategory(e.Element.Document, id.IntegerValue);
                                        if (c != null)
                                        {
                                            AddValue(ref row, p.Definition.Name, c.Name);
                                        }
                                        else
                                        {
                                            AddValue(ref row, p.Definition.Name, "");
                                        }
                                    }
                                    catch
                                    {
                                        AddValue(ref row, p.Definition.Name, "");
                                    }
                                }
                                else
                                {
                                    AddValue(ref row, p.Definition.Name, "");
                                }
                            }
                            break;
                    }

                }
                catch (Exception)
                {
                    // Failed values are removed from the editable set so they are not written
                    // back.
                    elementParameterNames.Remove(p.Definition.Name);
                }
            }

            // A supplied row already belongs to the table, so it is not added again.
            if (isNewRow)
                dt.Rows.Add(row);
        }

        /// <summary>
        /// private method for AddValue to hetal. Here we check column no nulable ore not.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="rowName"></param>
        /// <param name="value"></param>
        private static void AddValue(ref DataRow row, string rowName, object value)
        {
            // Writes the value only if the column exists. Type mismatches and a read-only column
            // are logged and skipped, so a wrong value never stops the row.
            try
            {
                // A null row makes row.Table throw inside the try, so it is only logged and
                // nothing is written.
                if (row.Table.Columns.Contains(rowName))
                {
                    // A value the column cannot hold throws here and is logged below. The cell
                    // then keeps its previous content.
                    row[rowName] = value;
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged with the same fixed prefix, so the log does not say
                // which column failed.
                DebugUtils.WriteLine(" aaaa  ", ex);
            }

        }

        /// <summary>
        /// Builds a table for openings in which each element comes with a source row. The
        /// identifying and state columns are copied from that source row, while the parameter and
        /// grouping cells are read from the element.
        /// </summary>
        public DataTable BuildTableOpenings2(List<Tuple<ElementInfoCS, DataRow>> elements, HashSet<string> hiddenColumns, HashSet<string> hiddenParameters,
                                            ref Dictionary<string, ParameterInfo> allParameters, ref Dictionary<string, ParameterInfo> commonParameters,
                                            List<Document> allDocuments, bool addBidGouping, bool BidGroupingInTable, ref Dictionary<string, ParameterInfo> groupingFields)
        {
            // Always false here. It is passed to NewMethodOpenings, which reads it on every call.
            var addHiddenParameter = false;
            bool commonParametersSet = false;

            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            DataTable dt = new DataTable();

            try
            {
                //special colums
                dt.Columns.Add(GlobalConstantsBid.ColumnName_PelreLiaHasWHParam, typeof(bool));
                // These state columns are not added to hiddenColumns. Their cells are copied from
                // each element's source row further down.
                dt.Columns.Add(GlobalConstantsBid.ColumnName_OpeningInfo, typeof(OpeningInfo));
                dt.Columns.Add(GlobalConstantsBid.ColumnName_ElementUID, typeof(string));
                dt.Columns.Add(GlobalConstantsBid.ColumnName_WindowUID, typeof(string));
                dt.Columns.Add(GlobalConstantsBid.ColumnName_OpeningUID, typeof(string));
                dt.Columns.Add(GlobalConstantsBid.ColumnName_OpeningCutsUID, typeof(string));
                dt.Columns.Add(GlobalParametersOpenings.ChangeTypeOpeningFiledName, typeof(ElementChangeType));
                dt.Columns.Add(GlobalConstantsBid.ColumnName_ChangeTypeWindow, typeof(ElementChangeType));
                dt.Columns.Add(GlobalConstantsBid.ColumnName_UNIQUE_ID, typeof(string));
                dt.Columns.Add(GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW, typeof(bool));
                // The visibility column is typed bool, and its value comes from the source row.
                dt.Columns.Add(GlobalConstantsBid.ZALTEZARowVisible_ParameterName, typeof(bool));


                //Element column
                dt.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
                // The bookkeeping columns are added to the caller's hiddenColumns set, as in the
                // other builders.
                hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
                //--------------
                dt.Columns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName, typeof(HashSet<string>));
                hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);

                // The dictionary was just created, so the fixed Add calls inside cannot hit
                // duplicate keys.
                AddBIDGroupingParameters(allParameters, addBidGouping); 
                groupingFields = GetHidenGroupingFieldParameterInfoRefactor();

                // Grouping columns come before parameter columns, so AddCoumnsByAllParameters
                // skips any parameter whose name is already a grouping column.
                AddGroupingColumns(dt);

                // The block runs once and is left by the break at its end. It is skipped entirely
                // if a cancel is already pending.
                while (!showProgressBar || !Progress.WasTerminatedByUser)
                {
                    //Collect all parameter names

                    foreach (var tuple in elements)
                    {

                        // The returned flag must be passed back in. It tells NewMethodOpenings
                        // whether commonParameters has been seeded yet.
                        commonParametersSet = NewMethodOpenings(hiddenParameters, allParameters, commonParameters, addHiddenParameter, commonParametersSet, tuple.Item1);
                    }

                    // Help block FINGER_POINT ---------------
                    AddCoumnsByAllParameters(allParameters, dt);

                    // This dictionary is shared with GetParameterNamesAndValuesTEMP, which clears
                    // and refills it for each element before the row is filled.
                    Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();

                    // This column is added after the parameter columns and holds the same value as
                    // the UNIQUE_ID column. A parameter with the same name would make this Add
                    // throw.
                    dt.Columns.Add(GlobalConstantsBid.ColumnName_Unique_ID);

                    //Add Values to Data Table
                    foreach (var tupleElementRow in elements)
                    {
                        // parameterValues is cleared and refilled for each element and then read
                        // by NewMethodOpeningsRow. The two calls must stay in this order.
                        HashSet<string> parameterNames = GetParameterNamesAndValuesTEMP(hiddenParameters, parameterValues, tupleElementRow.Item1);

                        //fill element values
                        //--------------------
                        DataRow row = dt.NewRow();

                        // methos refill by row to parameterValues
                        NewMethodOpeningsRow(BidGroupingInTable, parameterValues, tupleElementRow.Item1, parameterNames, row);
                        // Every source row must have each of these columns, except the one wrapped
                        // in the try below. A missing one throws, the catch rethrows, and the
                        // whole method fails.
                        row[GlobalConstantsBid.ColumnName_UNIQUE_ID] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_UNIQUE_ID];
                        row[GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_IS_VIRTUAL_ROW];
                        row[GlobalConstantsBid.ZALTEZARowVisible_ParameterName] = tupleElementRow.Item2[GlobalConstantsBid.ZALTEZARowVisible_ParameterName];

                        row[GlobalConstantsBid.ColumnName_Unique_ID] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_UNIQUE_ID];

                        row[GlobalConstantsBid.ColumnName_OpeningInfo] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_OpeningInfo];
                        row[GlobalConstantsBid.ColumnName_ElementUID] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_ElementUID];
                        row[GlobalConstantsBid.ColumnName_WindowUID] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_WindowUID];
                        row[GlobalConstantsBid.ColumnName_OpeningUID] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_OpeningUID];
                        row[GlobalConstantsBid.ColumnName_OpeningCutsUID] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_OpeningCutsUID];
                        row[GlobalParametersOpenings.ChangeTypeOpeningFiledName] = tupleElementRow.Item2[GlobalParametersOpenings.ChangeTypeOpeningFiledName];
                        row[GlobalConstantsBid.ColumnName_ChangeTypeWindow] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_ChangeTypeWindow];
                        try
                        {
                            // The source row may not have this column, and in that case the cell
                            // is left as DBNull.
                            row[GlobalConstantsBid.ColumnName_PelreLiaHasWHParam] = tupleElementRow.Item2[GlobalConstantsBid.ColumnName_PelreLiaHasWHParam];
                        }
                        catch
                        {
                        }
                        // Rows are appended in the order of the input list, one per tuple.
                        dt.Rows.Add(row);

                        // This cancel check is not gated by showProgressBar, so a cancel flag left
                        // set stops the loop even when no window is shown.
                        if (Progress.WasTerminatedByUser)
                            break;

                    }
                    // The break ends the single pass of the block.
                    break;
                }
                // The window is hidden inside the try, so it closes only on a normal end.
                if (showProgressBar)
                    Progress.Hide(true);

                // A cancel returns null, and rows already added are discarded with the table.
                if (showProgressBar && Progress.WasTerminatedByUser)
                    return null;
            }
            catch (Exception)
            {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Seeds allParameters with the Type entry, marked as a type parameter, and adds the
        /// grouping entries when addBidGouping is set. The dictionary must not already hold any of
        /// these keys, or Add throws ArgumentException.
        /// </summary>
        public static void AddBIDGroupingParameters(Dictionary<string, ParameterInfo> allParameters, bool addBidGouping)
        {

            // The Type entry is marked non-instance here.
            // GetHidenGroupingFieldParameterInfoRefactor builds its own Type entry with a built-in
            // parameter instead.
            ParameterInfo typeParameterInfo = ParameterInfo.GetTypeParameterInfo();
            typeParameterInfo.Instance = false;
            // Type is keyed by GlobalConstants.ParameterName_Type, the same key that
            // GetHidenGroupingFieldParameterInfoRefactor uses.
            allParameters.Add(GlobalConstants.ParameterName_Type, typeParameterInfo);

            if (addBidGouping)
            {
                // Each grouping entry is built from a name, a storage type and a caption key. None
                // is tied to a built-in parameter here.
                allParameters.Add(GlobalConstantsBid.ParameterName_Document, new ParameterInfo(GlobalConstantsBid.ParameterName_Document, StorageType.String, "globalCaptionDocument"));
                // Id is an integer entry. Builders that turn this dictionary into columns
                // therefore give it an int column.
                allParameters.Add(GlobalConstantsBid.ParameterName_Id, new ParameterInfo(GlobalConstantsBid.ParameterName_Id, StorageType.Integer, "globalCaptionId"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Category, new ParameterInfo(GlobalConstantsBid.ParameterName_Category, StorageType.String, "globalCaptionCategory"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Phase, new ParameterInfo(GlobalConstantsBid.ParameterName_Phase, StorageType.String, "globalCaptionPhase"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Family, new ParameterInfo(GlobalConstantsBid.ParameterName_Family, StorageType.String, "globalCaptionFamily"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Level, new ParameterInfo(GlobalConstantsBid.ParameterName_Level, StorageType.String, "globalCaptionLevel"));

                allParameters.Add(GlobalConstantsBid.ParameterName_Department, new ParameterInfo(GlobalConstantsBid.ParameterName_Department, StorageType.String, "globalCaptionDepartment"));

                allParameters.Add(GlobalConstantsBid.ParameterName_Room_Name, new ParameterInfo(GlobalConstantsBid.ParameterName_Room_Name, StorageType.String, "globalCaptionRoomName"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Room_Number, new ParameterInfo(GlobalConstantsBid.ParameterName_Room_Number, StorageType.String, "globalCaptionRoomNumber"));

                allParameters.Add(GlobalConstantsBid.ParameterName_Functionality, new ParameterInfo(GlobalConstantsBid.ParameterName_Functionality, StorageType.String, "globalCaptionFunctionality"));

                allParameters.Add(GlobalConstantsBid.ParameterName_Host_Family, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Family, StorageType.String, "globalCaptionHostFamily"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Host_Type, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Type, StorageType.String, "globalCaptionHostType"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Host_Mark, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Mark, StorageType.String, "globalCaptionHostMark"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Host_Type_Mark, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Type_Mark, StorageType.String, "globalCaptionHostTypeMark"));
                allParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_Description, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_Description, StorageType.String, "globalCaptionHostTypeDescription"));
                allParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_FireRating, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_FireRating, StorageType.String, "globalCaptionHostTypeFireRating"));
                allParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, StorageType.String, "globalCaptionHostTypeAssemblyCode"));
                allParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, StorageType.String, "globalCaptionAssemblyDescription"));
                allParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, StorageType.String, "globalCaptionHostTypeManufacturer"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Host_Comments, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Comments, StorageType.String, "globalCaptionHostComments"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Host_ID, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_ID, StorageType.String, "globalCaptionHostID"));

                allParameters.Add(GlobalConstantsBid.ParameterName_Space_Name, new ParameterInfo(GlobalConstantsBid.ParameterName_Space_Name, StorageType.String, "globalCaptionSpaceName"));
                allParameters.Add(GlobalConstantsBid.ParameterName_Space_Number, new ParameterInfo(GlobalConstantsBid.ParameterName_Space_Number, StorageType.String, "globalCaptionSpaceNumber"));

                // Zone name is keyed through GlobalConstants, not GlobalConstantsBid, like the
                // Type entry.
                allParameters.Add(GlobalConstants.ParameterName_Zone_Name, new ParameterInfo(GlobalConstants.ParameterName_Zone_Name, StorageType.String, "globalCaptionZoneName"));

                // NestLevel is an integer entry here, while AddGroupingColumns makes its grouping
                // column a string column.
                allParameters.Add(GlobalConstantsBid.ParameterName_NestLevel, new ParameterInfo(GlobalConstantsBid.ParameterName_NestLevel, StorageType.Integer, "globalCaptionNestLevel"));
            }
        }

        /// <summary>
        /// Clears and refills the caller's parameterValues with the element's visible instance and
        /// type parameters, instance first. It returns the writable instance names. For a null
        /// element it returns an empty set and leaves parameterValues as it was.
        /// </summary>
        public static HashSet<string> GetParameterNamesAndValuesTEMP(HashSet<string> hiddenParameters, Dictionary<string, Parameter> parameterValues, ElementInfoCS e)
        {
            // A new set per call, so the caller can keep it in a row.
            HashSet<string> parameterNames = new HashSet<string>();

            // A null element returns the empty set and leaves parameterValues with the previous
            // element's entries.
            if (e != null)
            {
                // Cleared only for a real element, so the caller must not rely on it being empty
                // after a null element.
                parameterValues.Clear();

                foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                {
                    // hiddenParameters must not be null, because Contains is called on it
                    // directly.
                    if (!hiddenParameters.Contains(p.Definition.Name))
                        if (!parameterValues.ContainsKey(p.Definition.Name))
                        {
                            parameterValues.Add(p.Definition.Name, p);

                            // Only writable instance parameters become editable names. Type
                            // parameters further down are added for their values only.
                            if (!p.IsReadOnly)
                            {
                                parameterNames.Add(p.Definition.Name);
                            }
                        }
                }

                ElementId elementTypeId = e.Element.GetTypeId();
                // If no type element is found, only instance values are returned.
                Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
                if (elementType != null)
                {
                    foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                    {
                        if (!hiddenParameters.Contains(p.Definition.Name))
                            if (!parameterValues.ContainsKey(p.Definition.Name))
                            {
                                parameterValues.Add(p.Definition.Name, p);
                            }
                    }
                }


            }

            // The set returned holds names, while the values come back through the caller's
            // parameterValues dictionary.
            return parameterNames;
        }

        /// <summary>
        /// Creates one column per entry in allParameters, typed by storage type. Existing columns
        /// are kept, so calling this again adds only the new entries.
        /// </summary>
        public static void AddCoumnsByAllParameters(Dictionary<string, ParameterInfo> allParameters, DataTable dt)
        {
            //Create Columns by allParameters
            foreach (ParameterInfo pi in allParameters.Values)
            {
                // A DuplicateNameException skips only that entry. Because each branch checks
                // Contains first, it can come only from a name clash the check does not see.
                try
                {
                    StorageType stype = pi.StorageType;
                    // No VIEW_DISCIPLINE case exists here, so that parameter gets an int column
                    // like any other integer.
                    switch (stype)
                    {
                        default:
                            break;
                        case StorageType.Integer:
                            // Yes/No integers get a bool column, and other integers get an int
                            // column.
                            if (pi.ParameterType == ParameterType.YesNo)
                            {
                                if (!dt.Columns.Contains(pi.Name))
                                {
                                    dt.Columns.Add(pi.Name, typeof(bool));
                                }
                            }
                            else
                            {
                                if (!dt.Columns.Contains(pi.Name))
                                {
                                    dt.Columns.Add(pi.Name, typeof(int));

                                }
                            }
                            break;
                        case StorageType.Double:
                            // Columns already present keep their type, so a grouping column with
                            // the same name is not replaced.
                            if (!dt.Columns.Contains(pi.Name))
                            {
                                dt.Columns.Add(pi.Name, typeof(double));
                            }
                            break;
                        case StorageType.String:
                            if (!dt.Columns.Contains(pi.Name))
                            {
                                dt.Columns.Add(pi.Name, typeof(string));
                            }

                            break;
                        case StorageType.ElementId:
                            if (!dt.Columns.Contains(pi.Name))
                            {
                                dt.Columns.Add(pi.Name, typeof(string));
                            }
                            break;
                    }
                }
                catch (DuplicateNameException)
                {
                }
            }

        }

        /// <summary>
        /// Fills a new row for an opening from values collected beforehand. Every parameter name
        /// must already have a column; a missing one throws, and the catch drops the name from the
        /// editable set.
        /// </summary>
        public static void NewMethodOpeningsRow(bool BidGroupingInTable, Dictionary<string, Parameter> parameterValues, ElementInfoCS e, HashSet<string> parameterNames, DataRow row)
        {
            //fill element values
            //--------------------
            row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] = e;
            // The Type caption is added to the caller's set, which the row then holds.
            parameterNames.Add(Localization.GetString("globalCaptionType"));
            // The editable set is stored by reference, so the removals made in the catch below
            // show up in this cell.
            row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName] = parameterNames;

            // Grouping cells are filled only for a real element and only into columns that exist.
            if (BidGroupingInTable && e != null)
            {
                // Grouping cells are filled only for a real element and only into columns that
                // exist.
                FillRowByElementInfoProperties(row, e);
            }


            //fill parameter values
            //--------------------
            foreach (var p in parameterValues.Values)
            {
                // Each value is written with the indexer. A parameter without a column throws
                // here, and its name is removed from the editable set.
                try
                {
                    StorageType stype = p.StorageType;
                    switch (stype)
                    {
                        default:
                            break;
                        case StorageType.Integer:
                            if (p.Definition.ParameterType == ParameterType.YesNo)
                            {
                                // Any positive integer is written as true.
                                row[p.Definition.Name] = p.AsInteger() > 0 ? true : false;
                            }
                            else
                            {
                                row[p.Definition.Name] = p.AsInteger();
                            }

                            break;
                        case StorageType.Double:
                            // Doubles are converted and rounded through MyUnit.
                            row[p.Definition.Name] = MyUnit.CovertFromApiWithRounding(p);
                            break;
                        case StorageType.String:
                            row[p.Definition.Name] = p.AsString();
                            break;
                        case StorageType.ElementId:
                            ElementId id = p.AsElementId();
                            // This dereferences e, so an ElementId value can only be written when
                            // the element is not null.
                            if (id != null && id.IntegerValue >= 0)
                            {
                                //ischem Element
                                Element elementid = CollectorUtils.GetElement(e.Element.Document, id);
                                // If the id resolves to no element, Name throws, and the name is
                                // dropped from the editable set.
                                row[p.Definition.Name] = elementid.Name;
                            }
                            else
                            {
                                if (id != ElementId.InvalidElementId)
                                {
                                    //ischem Category
                                    try
                                    {
                                        Category c = CollectorUtils.GetCategory(e.Element.Document, id.IntegerValue);
                                        if (c != null)
                                        {
                                            row[p.Definition.Name] = c.Name;
                                        }
                                        else
                                        {
                                            row[p.Definition.Name] = "";
                                        }
                                    }
                                    catch
                                    {
                                        row[p.Definition.Name] = "";
                                    }
                                }
                                else
                                {
                                    row[p.Definition.Name] = "";
                                }
                            }
                            break;
                    }

                }
                catch (Exception)
                {
                    // The cell stays DBNull, and the name is removed so the row never offers it
                    // for editing.
                    parameterNames.Remove(p.Definition.Name);
                }
            }
        }

        /// <summary>
        /// This method partive refil of this->de refill for openings
        /// </summary>
        /// <param name="hiddenParameters"></param>
        /// <param name="allParameters"></param>
        /// <param name="commonParameters"></param>
        /// <param name="addHiddenParameter"></param>
        /// <param name="commonParametersSet"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public static bool NewMethodOpenings(HashSet<string> hiddenParameters, Dictionary<string, ParameterInfo> allParameters, Dictionary<string, ParameterInfo> commonParameters, bool addHiddenParameter, bool commonParametersSet, ElementInfoCS e)
        {
            // Adds the element's visible instance and type parameters to allParameters and narrows
            // commonParameters. It returns true once commonParameters has been seeded. A null
            // element changes nothing and returns the flag unchanged.
            if (e != null)
            {
                // The list is new for each element, so only this element's names and the grouping
                // names decide the narrowing.
                List<string> acceptParameters = new List<string>();
                // Grouping names always count as accepted, so they survive the narrowing of
                // commonParameters.
                bool addBidGouping = true;

                acceptParameters.Clear();


                if (addBidGouping)
                {
                    // The grouping names are always added, because addBidGouping is fixed to true
                    // just above.
                    BidDataBidGroupingConstants.AddCurentElementParameters(acceptParameters);
                }

                // Instance parameters come first. Unlike the other builders, a hidden parameter
                // whose name starts with the make-visible prefix is not registered here.
                foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                {
                    if (!hiddenParameters.Contains(p.Definition.Name))
                    {
                        if (!allParameters.ContainsKey(p.Definition.Name))
                        {
                            if (!addHiddenParameter)
                            {
                                if (!ParameterUtils.IsParameterHidden(p.Definition))
                                {
                                    // An instance parameter seen first here is registered with the
                                    // instance flag set.
                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                                }
                            }
                            else
                            {
                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                            }
                        }

                        // With addHiddenParameter true, no parameter name is accepted. After the
                        // second element, commonParameters then keeps only keys found among the
                        // grouping names.
                        if (!addHiddenParameter && !ParameterUtils.IsParameterHidden(p.Definition))
                        {
                            acceptParameters.Add(p.Definition.Name);
                        }
                    }
                }

                ElementId elementTypeId = e.Element.GetTypeId();
                Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
                if (elementType != null)
                {
                    // Type parameters are registered only for names not already present and are
                    // marked non-instance.
                    foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                    {
                        if (!hiddenParameters.Contains(p.Definition.Name))
                        {
                            if (!allParameters.ContainsKey(p.Definition.Name))
                            {
                                if (!addHiddenParameter)
                                {
                                    if (!ParameterUtils.IsParameterHidden(p.Definition))
                                    {
                                        // A type parameter seen first here is registered as
                                        // non-instance.
                                        allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                    }
                                }
                                else
                                {
                                    allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                                }
                            }

                            if (!addHiddenParameter && !ParameterUtils.IsParameterHidden(p.Definition))
                            {
                                acceptParameters.Add(p.Definition.Name);
                            }
                        }
                    }
                }

                // On the first element the seeding is wrapped per key so that keys the caller
                // already put in commonParameters do not stop it.
                if (!commonParametersSet)
                {
                    // Every key gathered so far is copied, including the grouping entries added
                    // before the first call.
                    foreach (string k in allParameters.Keys.ToList())
                    {
                        try
                        {
                            commonParameters.Add(k, allParameters[k]);
                        }
                        catch
                        {
                        }
                    }
                    // Callers must pass this value back in, or the next element would seed
                    // commonParameters again instead of narrowing it.
                    commonParametersSet = true;
                }
                else
                {
                    // Keys are copied first, so entries can be removed while looping.
                    foreach (string k in commonParameters.Keys.ToList())
                    {
                        if (!acceptParameters.Contains(k))
                        {
                            commonParameters.Remove(k);
                        }
                    }
                }
            }

            // The flag comes back unchanged for a null element, so a null first element leaves
            // commonParameters unseeded.
            return commonParametersSet;
        }

        /// <summary>
        /// Returns the grouping fields, mapped to built-in parameters where one exists. Fields
        /// without a BuiltinParam are filled only from ElementInfoCS.
        /// </summary>
        public Dictionary<string, ParameterInfo> GetHidenGroupingFieldParameterInfoRefactor()
        {
            // A new dictionary is built on each call.
            Dictionary<string, ParameterInfo> paramValues = new Dictionary<string, ParameterInfo>();



            // Type is tied here to ELEM_FAMILY_AND_TYPE_PARAM, so lookups by built-in parameter
            // can find it.
            ParameterInfo typeParameterInfo = ParameterInfo.GetTypeParameterInfo();
            // Type is tied to ELEM_FAMILY_AND_TYPE_PARAM here, unlike the Type entry in
            // AddBIDGroupingParameters.
            typeParameterInfo.BuiltinParam = BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM;
            // Type uses the same key as in AddBIDGroupingParameters, so both dictionaries agree on
            // that name.
            paramValues.Add(GlobalConstants.ParameterName_Type, typeParameterInfo);
            paramValues.Add(GlobalConstantsBid.ParameterName_Document, new ParameterInfo(GlobalConstantsBid.ParameterName_Document, StorageType.String, "globalCaptionDocument"));

            ParameterInfo idParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Id, StorageType.Integer, "globalCaptionId");
            // Id is mapped to ID_PARAM and stored as an integer entry.
            idParameterInfo.BuiltinParam = BuiltInParameter.ID_PARAM;

            paramValues.Add(GlobalConstantsBid.ParameterName_Id, idParameterInfo);
            ParameterInfo catParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Category, StorageType.String, "globalCaptionCategory");
            // Category is mapped to ELEM_CATEGORY_PARAM.
            catParameterInfo.BuiltinParam = BuiltInParameter.ELEM_CATEGORY_PARAM;

            paramValues.Add(GlobalConstantsBid.ParameterName_Category, catParameterInfo);
            ParameterInfo phaseParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Phase, StorageType.String, "globalCaptionPhase");
            // Phase is mapped to PHASE_CREATED, the phase in which an element was created.
            phaseParameterInfo.BuiltinParam = BuiltInParameter.PHASE_CREATED;

            paramValues.Add(GlobalConstantsBid.ParameterName_Phase, phaseParameterInfo);
            // Mark is a grouping field here but is not added by AddBIDGroupingParameters, so it
            // has no entry in allParameters from that step.
            paramValues.Add(GlobalConstants.ParameterName_Mark, ParameterInfo.GetMarkParameterInfo());
            ParameterInfo famParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Family, StorageType.String, "globalCaptionFamily");
            // Family is mapped to ELEM_FAMILY_PARAM.
            famParameterInfo.BuiltinParam = BuiltInParameter.ELEM_FAMILY_PARAM;

            paramValues.Add(GlobalConstantsBid.ParameterName_Family, famParameterInfo);
            ParameterInfo lvlParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Level, StorageType.String, "globalCaptionLevel");
            // Level is mapped to FAMILY_LEVEL_PARAM.
            lvlParameterInfo.BuiltinParam = BuiltInParameter.FAMILY_LEVEL_PARAM;

            paramValues.Add(GlobalConstantsBid.ParameterName_Level, lvlParameterInfo);

            ParameterInfo departmentParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Department, StorageType.String, "globalCaptionDepartment");
            // Department is mapped to ROOM_DEPARTMENT.
            departmentParameterInfo.BuiltinParam = BuiltInParameter.ROOM_DEPARTMENT;

            paramValues.Add(GlobalConstantsBid.ParameterName_Department, departmentParameterInfo);

            ParameterInfo roomParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Room_Name, StorageType.String, "globalCaptionRoomName");
            roomParameterInfo.BuiltinParam = BuiltInParameter.ROOM_NAME;

            paramValues.Add(GlobalConstantsBid.ParameterName_Room_Name, roomParameterInfo);
            ParameterInfo roomNumberParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Room_Number, StorageType.String, "globalCaptionRoomNumber");
            roomNumberParameterInfo.BuiltinParam = BuiltInParameter.ROOM_NUMBER;
            // Room name and number are mapped to ROOM_NAME and ROOM_NUMBER.
            paramValues.Add(GlobalConstantsBid.ParameterName_Room_Number, roomNumberParameterInfo);


            ParameterInfo spaceParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Space_Name, StorageType.String, "globalCaptionSpaceName");
            // Space fields read the same built-in parameters as Room fields, ROOM_NAME and
            // ROOM_NUMBER. Only the field name differs.
            spaceParameterInfo.BuiltinParam = BuiltInParameter.ROOM_NAME;

            paramValues.Add(GlobalConstantsBid.ParameterName_Space_Name, spaceParameterInfo);
            ParameterInfo spaceNumberParameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Space_Number, StorageType.String, "globalCaptionSpaceNumber");
            spaceNumberParameterInfo.BuiltinParam = BuiltInParameter.ROOM_NUMBER;
            paramValues.Add(GlobalConstantsBid.ParameterName_Space_Number, spaceNumberParameterInfo);

            var zone_Name_pi = new ParameterInfo(GlobalConstants.ParameterName_Zone_Name, StorageType.String, "globalCaptionZoneName");
            // Zone name is mapped to DOOR_ZONE_ALL_PARAM.
            zone_Name_pi.BuiltinParam = BuiltInParameter.DOOR_ZONE_ALL_PARAM;

            paramValues.Add(GlobalConstants.ParameterName_Zone_Name, zone_Name_pi);

            var system_Name_pi = new ParameterInfo(GlobalConstantsBid.ParameterName_System_Name, StorageType.String, "globalCaptionSystemName");
            // System name is mapped to ELEMENT_SYSTEM_NAME_PARAM, and system type to
            // RBS_SYSTEM_CLASSIFICATION_PARAM below.
            system_Name_pi.BuiltinParam = BuiltInParameter.ELEMENT_SYSTEM_NAME_PARAM;

            paramValues.Add(GlobalConstantsBid.ParameterName_System_Name, system_Name_pi);
            var system_Type_pi = new ParameterInfo(GlobalConstantsBid.ParameterName_System_Type, StorageType.String, "globalCaptionSystemType");
            system_Type_pi.BuiltinParam = BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM;

            paramValues.Add(GlobalConstantsBid.ParameterName_System_Type, system_Type_pi);

            var type_MarkparameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Type_Mark, StorageType.String, "globalCaptionTypeMark");
            // Type Mark is mapped to ALL_MODEL_TYPE_MARK.
            type_MarkparameterInfo.BuiltinParam = BuiltInParameter.ALL_MODEL_TYPE_MARK;

            paramValues.Add(GlobalConstantsBid.ParameterName_Type_Mark, type_MarkparameterInfo);
            var host_IDparameterInfo = new ParameterInfo(GlobalConstantsBid.ParameterName_Host_ID, StorageType.String, "globalCaptionHostID");
            // Host ID is mapped to HOST_ID_PARAM, while the other host fields below have no
            // built-in parameter.
            host_IDparameterInfo.BuiltinParam = BuiltInParameter.HOST_ID_PARAM;

            paramValues.Add(GlobalConstantsBid.ParameterName_Host_ID, host_IDparameterInfo);


            // Functionality and the host fields carry only a name, storage type and caption key.
            paramValues.Add(GlobalConstantsBid.ParameterName_Functionality, new ParameterInfo(GlobalConstantsBid.ParameterName_Functionality, StorageType.String, "globalCaptionFunctionality"));

            paramValues.Add(GlobalConstantsBid.ParameterName_Host_Category, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Category, StorageType.String, "globalCaptionHostCategory"));
            paramValues.Add(GlobalConstantsBid.ParameterName_Host_Family, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Family, StorageType.String, "globalCaptionHostFamily"));
            paramValues.Add(GlobalConstantsBid.ParameterName_Host_Type, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Type, StorageType.String, "globalCaptionHostType"));
            paramValues.Add(GlobalConstantsBid.ParameterName_Host_Mark, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Mark, StorageType.String, "globalCaptionHostMark"));
            paramValues.Add(GlobalConstantsBid.ParameterName_Host_Comments, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Comments, StorageType.String, "globalCaptionHostComments"));
            paramValues.Add(GlobalConstantsBid.ParameterName_Host_Keynote, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Keynote, StorageType.String, "globalCaptionHostKeynote"));
            paramValues.Add(GlobalConstantsBid.ParameterName_Host_Type_Mark, new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Type_Mark, StorageType.String, "globalCaptionHostTypeMark"));

            paramValues.Add(GlobalConstantsBid.ColumnName_Host_Type_Description, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_Description, StorageType.String, "globalCaptionHostTypeDescription"));
            paramValues.Add(GlobalConstantsBid.ColumnName_Host_Type_FireRating, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_FireRating, StorageType.String, "globalCaptionHostTypeFireRating"));
            paramValues.Add(GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, StorageType.String, "globalCaptionHostTypeAssemblyCode"));
            paramValues.Add(GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, StorageType.String, "globalCaptionAssemblyDescription"));
            paramValues.Add(GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, StorageType.String, "globalCaptionHostTypeManufacturer"));

            // NestLevel is an integer entry with no built-in parameter.
            var nestLevel = new ParameterInfo(GlobalConstantsBid.ParameterName_NestLevel, StorageType.Integer,
                "globalCaptionNestLevel");
            paramValues.Add(GlobalConstantsBid.ParameterName_NestLevel, nestLevel);


            // The assembly fields are string entries with no built-in parameter. Their values come
            // from ElementInfoCS.
            var assemblyCategory_Name_pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_Category, StorageType.String, "globalCaptionAssemblyCategory");
            paramValues.Add(GlobalConstantsBid.ParameterName_Assembly_Category, assemblyCategory_Name_pi);
            var assemblyName_Name_pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_Family, StorageType.String, "globalCaptionAssemblyFamily");
            paramValues.Add(GlobalConstantsBid.ParameterName_Assembly_Family, assemblyName_Name_pi);
            var assemblyType_Name_pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_Type, StorageType.String, "globalCaptionAssemblyType");
            paramValues.Add(GlobalConstantsBid.ParameterName_Assembly_Type, assemblyType_Name_pi);
            var assemblyMark = new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_Mark, StorageType.String, "globalCaptionAssemblyMark");
            paramValues.Add(GlobalConstantsBid.ParameterName_Assembly_Mark, assemblyMark);
            var assemblyId = new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_ID, StorageType.String, "globalCaptionAssemblyID");
            paramValues.Add(GlobalConstantsBid.ParameterName_Assembly_ID, assemblyId);

            // The BID entries use literal keys instead of constants. Any code that looks them up
            // must use the same strings.
            var bidPhase = new ParameterInfo("BID_Phase", StorageType.String, "globalCaptionBID_Phase");
            paramValues.Add("BID_Phase", bidPhase);

            var bid_Keynote = new ParameterInfo("BID_Keynote", StorageType.String, "globalCaptionBID_Keynote");
            paramValues.Add("BID_Keynote", bid_Keynote);




            // The dictionary is handed back to the builders through their groupingFields ref
            // parameter.
            return paramValues;
        }

        /// <summary>
        /// Adds every grouping column that is not already present, so it can be called more than
        /// once. Id is an int column, and NestLevel is a string column even though its value is an
        /// integer.
        /// </summary>
        public static void AddGroupingColumns(DataTable dt)
        {
            // Each column is added only when missing, so a column already in the table keeps its
            // type. Id is checked first and typed int.
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Id))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Id, typeof(int));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Type))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Type, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Document))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Document, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Category))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Category, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Phase))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Phase, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Family))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Family, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Type_Mark))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Type_Mark, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Level))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Level, typeof(string));
            }

            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Department))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Department, typeof(string));
            }

            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Room_Name))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Room_Name, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Room_Number))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Room_Number, typeof(string));
            }

            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Functionality))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Functionality, typeof(string));
            }

            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Host_Category))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Host_Category, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Host_Family))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Host_Family, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Host_Type))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Host_Type, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Host_Mark))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Host_Mark, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Host_Type_Mark))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Host_Type_Mark, typeof(string));
            }

            // AddStringColumn swallows any failure, so these five columns never stop the method,
            // while a failure in the other Add calls does.
            AddStringColumn(dt, GlobalConstantsBid.ColumnName_Host_Type_Description);
            AddStringColumn(dt, GlobalConstantsBid.ColumnName_Host_Type_FireRating);
            AddStringColumn(dt, GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode);
            AddStringColumn(dt, GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription);
            AddStringColumn(dt, GlobalConstantsBid.ColumnName_Host_Type_Manufacturer);

            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Host_Comments))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Host_Comments, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Host_Keynote))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Host_Keynote, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Host_ID))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Host_ID, typeof(string));
            }


            // System type is added before system name, so this is their column order when both are
            // new.
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_System_Type))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_System_Type, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_System_Name))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_System_Name, typeof(string));
            }


            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Space_Name))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Space_Name, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Space_Number))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Space_Number, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Zone_Name))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Zone_Name, typeof(string));
            }


            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Assembly_Category))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Assembly_Category, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Assembly_ID))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Assembly_ID, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Assembly_Mark))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Assembly_Mark, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Assembly_Family))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Assembly_Family, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_Assembly_Type))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_Assembly_Type, typeof(string));
            }


            // The BID columns come last among the grouping columns.
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_BID_Keynote))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_BID_Keynote, typeof(string));
            }

            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_BID_Phase))
            {
                dt.Columns.Add(GlobalConstantsBid.ColumnName_BID_Phase, typeof(string));
            }
            if (!dt.Columns.Contains(GlobalConstantsBid.ColumnName_NestLevel))
            {
                // NestLevel is a string column, while the grouping entries treat it as an integer.
                dt.Columns.Add(GlobalConstantsBid.ColumnName_NestLevel, typeof(string));
            }
        }

        /// <summary>
        /// Adds a string column if none exists and swallows any failure.
        /// </summary>
        private static void AddStringColumn(DataTable dt, string name)
        {
            try
            {
                // The Contains check makes repeated calls add nothing.
                if (!dt.Columns.Contains(name))
                {
                    dt.Columns.Add(name, typeof(string));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The two dictionaries are parameters passed by value. They are replaced here, so the
        /// caller's references still point to the dictionaries it passed in.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements, HashSet<string> hiddenColumns,
            Dictionary<string, ParameterInfo> allParameters,
            Dictionary<string, ParameterInfo> commonParameters, List<Document> allDocuments)
        {
            // Set by the first element. Later elements only narrow commonParameters.
            bool commMonParametersSet = false;

            allParameters = new Dictionary<string, ParameterInfo>();
            commonParameters = new Dictionary<string, ParameterInfo>();

            DataTable dt = new DataTable();

            //Element column
            dt.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
            // The caller's hiddenColumns set gains the bookkeeping names.
            hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
            //--------------
            dt.Columns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName, typeof(HashSet<string>));
            hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);

            // Grouping entries are always added in this overload.
            AddBIDGroupingParameters(allParameters, true);

            // The window shown here is hidden at the end only if the method ends normally.
            if (showProgressBar)
            {
                Progress.Show(true);
                Progress.ProgressMargue();
                Progress.ShowCancelButton();
            }

            // The list is reused for every element and cleared first.
            List<string> elementParameterNames = new List<string>();

            // The block runs once unless a cancel is already pending when it starts.
            while (!showProgressBar || !Progress.WasTerminatedByUser)
            {
                //Collect all parameter names

                foreach (ElementInfoCS e in elements)
                {
                    // Each element starts with an empty list, then gains the grouping names and
                    // its own parameter names.
                    elementParameterNames.Clear();



                    // Grouping names always count, so they stay in commonParameters.
                    BidDataBidGroupingConstants.AddCurentElementParameters(elementParameterNames);



                    // No hidden-parameter filter is applied here, so every parameter of the
                    // instance and its type becomes a column.
                    foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                    {

                        // Every instance parameter becomes an entry, hidden or not.
                        if (!allParameters.ContainsKey(p.Definition.Name))
                        {
                            allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                        }
                        // The name is listed whether or not it was new, so narrowing sees all of
                        // the element's names.
                        elementParameterNames.Add(p.Definition.Name);

                    }

                    // Type parameters add names not yet present as non-instance entries.
                    ElementId elementTypeId = e.Element.GetTypeId();
                    Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
                    if (elementType != null)
                    {
                        foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                        {

                            if (!allParameters.ContainsKey(p.Definition.Name))
                            {
                                // Type-only names are registered as non-instance.
                                allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                            }

                            elementParameterNames.Add(p.Definition.Name);

                        }
                    }

                    // The first element seeds commonParameters with every key gathered so far.
                    if (!commMonParametersSet)
                    {
                        foreach (string k in allParameters.Keys.ToList())
                        {
                            commonParameters.Add(k, allParameters[k]);
                        }
                        commMonParametersSet = true;
                    }
                    else
                    {
                        foreach (string k in commonParameters.Keys.ToList())
                        {
                            if (!elementParameterNames.Contains(k))
                            {
                                commonParameters.Remove(k);
                            }
                        }
                    }

                    // A cancel leaves the element loop. The check after the loop then leaves the
                    // block.
                    if (showProgressBar && Progress.WasTerminatedByUser)
                        break;
                }


                // A cancel returns before any column is created.
                if (showProgressBar && Progress.WasTerminatedByUser)
                    break;

                //FINGER_POINT ---------------

                //Create Columns by allParameters
                foreach (ParameterInfo pi in allParameters.Values)
                {
                    // No Contains check or catch is made here. A parameter name equal to a
                    // bookkeeping column makes Add throw DuplicateNameException out of the method.
                    StorageType stype = pi.StorageType;
                    switch (stype)
                    {
                        default:
                            break;
                        case StorageType.Integer:
                            if (pi.ParameterType == ParameterType.YesNo)
                            {
                                dt.Columns.Add(pi.Name, typeof(bool));
                            }
                            else
                            {
                                dt.Columns.Add(pi.Name, typeof(int));
                            }
                            break;
                        case StorageType.Double:
                            dt.Columns.Add(pi.Name, typeof(double));
                            break;
                        case StorageType.String:
                            dt.Columns.Add(pi.Name, typeof(string));
                            break;
                        case StorageType.ElementId:
                            dt.Columns.Add(pi.Name, typeof(string));
                            break;
                    }
                }

                // One dictionary is reused for all rows and cleared per element.
                Dictionary<string, Parameter> parameterValues = new Dictionary<string, Parameter>();

                //Add Values to Data Table
                foreach (ElementInfoCS e in elements)
                {
                    // A new set per row, because the row keeps a reference to it.
                    HashSet<string> parameterNames = new HashSet<string>();
                    parameterValues.Clear();

                    // No hidden-name filter is applied, so every parameter is read.
                    foreach (Parameter p in ParameterUtils.ParametersSet(e.Element))
                    {
                        if (!parameterValues.ContainsKey(p.Definition.Name))
                        {
                            parameterValues.Add(p.Definition.Name, p);

                            if (!p.IsReadOnly)
                            {
                                parameterNames.Add(p.Definition.Name);
                            }
                        }
                    }

                    ElementId elementTypeId = e.Element.GetTypeId();
                    Element elementType = CollectorUtils.GetElement(e.Element.Document, elementTypeId);
                    if (elementType != null)
                    {
                        // Type parameters fill only names the instance lacked and are never
                        // editable.
                        foreach (Parameter p in ParameterUtils.ParametersSet(elementType))
                        {
                            if (!parameterValues.ContainsKey(p.Definition.Name))
                            {
                                parameterValues.Add(p.Definition.Name, p);


                            }
                        }
                    }

                    //fill element values
                    //--------------------

                    DataRow row = dt.NewRow();

                    // The element cell is not set directly. FillRowByElementInfoProperties writes
                    // it, along with the grouping cells whose columns exist.
                    row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName] = parameterNames;
                    // A failure in FillRowByElementInfoProperties is swallowed there and leaves
                    // later grouping cells unwritten, but the parameter cells below are still
                    // filled.
                    FillRowByElementInfoProperties(row, e);

                    //fill parameter values
                    //--------------------
                    foreach (var p in parameterValues.Values)
                    {
                        try
                        {
                            StorageType stype = p.StorageType;
                            switch (stype)
                            {
                                default:
                                    break;
                                case StorageType.Integer:
                                    if (p.Definition.ParameterType == ParameterType.YesNo)
                                    {
                                        // Any positive integer becomes true.
                                        row[p.Definition.Name] = p.AsInteger() > 0 ? true : false;
                                    }
                                    else
                                    {
                                        row[p.Definition.Name] = p.AsInteger();
                                    }

                                    break;
                                case StorageType.Double:
                                    // Rounding depends on size: above 10 to 1 digit, above 1 to 2,
                                    // above 0.01 to 4, otherwise to 6. For example, 123.456 gives
                                    // 123.5, 5.678 gives 5.68, 0.123456 gives 0.1235 and
                                    // 0.0012345678 gives 0.001235. Zero and negative values take
                                    // the 6-digit branch.
                                    double convertedValue = MyUnit.CovertFromAPI(p.DisplayUnitType, p.AsDouble());
                                    if (convertedValue > 10)
                                    {
                                        convertedValue = Math.Round(convertedValue, 1);
                                    }
                                    else if (convertedValue > 1)
                                    {
                                        convertedValue = Math.Round(convertedValue, 2);
                                    }
                                    else if (convertedValue > 0.01)
                                    {
                                        convertedValue = Math.Round(convertedValue, 4);
                                    }
                                    else
                                    {
                                        convertedValue = Math.Round(convertedValue, 6);
                                    }
                                    // The rounded value is stored in the double column.
                                    row[p.Definition.Name] = convertedValue;
                                    break;
                                case StorageType.String:
                                    row[p.Definition.Name] = p.AsString();
                                    break;
                                case StorageType.ElementId:
                                    ElementId id = p.AsElementId();
                                    if (id != null && id.IntegerValue >= 0)
                                    {
                                        //ischem Element
                                        Element elementid = CollectorUtils.GetElement(e.Element.Document, id);
                                        row[p.Definition.Name] = elementid.Name;
                                    }
                                    else
                                    {
                                        if (id != ElementId.InvalidElementId)
                                        {
                                            //ischem Category
                                            try
                                            {
                                                Category c = CollectorUtils.GetCategory(e.Element.Document, id.IntegerValue);
                                                if (c != null)
                                                {
                                                    row[p.Definition.Name] = c.Name;
                                                }
                                                else
                                                {
                                                    row[p.Definition.Name] = "";
                                                }
                                            }
                                            catch
                                            {
                                                row[p.Definition.Name] = "";
                                            }
                                        }
                                        else
                                        {
                                            row[p.Definition.Name] = "";
                                        }
                                    }
                                    // ElementId parameters are never editable from the table,
                                    // because the cell holds a name.
                                    parameterNames.Remove(p.Definition.Name);
                                    break;
                            }

                        }
                        catch (Exception)
                        {
                            parameterNames.Remove(p.Definition.Name);
                        }
                    }

                    // The row is added after all cells are tried.
                    dt.Rows.Add(row);

                    // This check is not gated by showProgressBar, so a leftover cancel flag stops
                    // the row loop.
                    if (Progress.WasTerminatedByUser)
                        break;
                }
                // The break ends the single pass of the block.
                break;
            }
            // The window is hidden only on a normal end.
            if (showProgressBar)
                Progress.Hide(true);

            // A cancel returns null and discards rows already built.
            if (showProgressBar && Progress.WasTerminatedByUser)
                return null;

            return dt;

        }

        /// <summary>
        /// Adds the column if it is missing, then fills it for every row from the row's element.
        /// Rows whose element lacks the parameter keep DBNull. Every row must hold an
        /// ElementInfoCS, or the cast throws.
        /// </summary>
        internal static void RefillColumn(ref DataTable dataTableToRefill, string parameterName, bool getParameterFromType = false)
        {
            // The column is added only when missing. Its type comes from AddNewColumn.
            if (!dataTableToRefill.Columns.Contains(parameterName))
            {
                AddNewColumn(dataTableToRefill, parameterName);
            }

            // Rows are updated in place while enumerated, and no row is added or removed.
            foreach (DataRow row in dataTableToRefill.Rows)
            {
                // A row without an ElementInfoCS makes this cast throw, and nothing catches it in
                // this method.
                ElementInfoCS element = (ElementInfoCS)row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid];
                Parameter parameter = null;

                // Rows whose wrapper has no Element are left unchanged.
                if (element.Element != null)
                {
                    // isType stays false unless the type fallback below changes it.
                    bool isType = false;
                    // With getParameterFromType set, the lookup may fall back to the type and
                    // report that through isType. Otherwise isType stays false.
                    if (getParameterFromType)
                    {
                        // With getParameterFromType set, a parameter missing on the instance can
                        // be read from the type.
                        parameter = ParameterUtils.GetParameter_InstanceOrType(element.Element, parameterName, ref isType);
                    }
                    else
                    {
                        // Without the flag, only the element itself is searched.
                        parameter = ParameterUtils.GetParameter(element.Element, parameterName);
                    }

                    // Rows whose element lacks the parameter keep their old cell, DBNull for a new
                    // column.
                    if (parameter != null)
                    {
                        try
                        {

                            // The value is written first and the name is then registered in the
                            // row's sets. If writing fails, the name is not registered.
                            SetRowColumn(parameterName, row, element, parameter);
                            // The name is registered only after a successful write. A failed write
                            // leaves both sets unchanged.
                            SetHidParameters(row, parameterName, isType, parameter.IsReadOnly);

                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        private static void SetHidParameters(DataRow row, string parameterName, bool isType, bool isReadOnly)
        {
            // Set lookup collection for addition parameters for update. This is parameters which are absent in the original query
            // The purpose to create such kind of collection is to prevent OOXML error about incompatible schema (it occur if parameter is empty)
            try
            {
                // A read-only parameter never becomes editable, but it still goes into the read
                // set below.
                if (!isReadOnly)
                {
                    // A row whose editable set is null throws here, and the outer catch skips the
                    // read set as well.
                    HashSet<string> allParameterNames = row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName] as HashSet<string>;
                    // The set is changed in place and then stored back, which keeps the same
                    // object in the cell.
                    allParameterNames.Add(parameterName);
                    row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName] = allParameterNames;
                }



                try
                {
                    // Only tables built with the read-names column track read names.
                    if (row.Table.Columns.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ReadParameterNames))
                    {
                        HashSet<string> readParameterNames = row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ReadParameterNames] as HashSet<string>;
                        // A row whose read set is null throws here. The inner catch skips it, and
                        // the editable set is kept.
                        readParameterNames.Add(parameterName);
                        row[GlobalConstantsBid.ZALTEZAElementHIDParameters_ReadParameterNames] = readParameterNames;
                    }
                }
                catch
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The column type comes from the first row whose element has the parameter; the break then
        /// leaves the row loop. If no element has it, no column is added, and RefillColumn's writes
        /// fail and are swallowed.
        /// </summary>
        private static void AddNewColumn(DataTable dataTableToRefill, string parameterName)
        {
            try
            {
                // Rows are searched in order until one element has the parameter.
                foreach (DataRow row in dataTableToRefill.Rows)
                {
                    ElementInfoCS element = (ElementInfoCS)row[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid];
                    Parameter parameter = null;
                    // Rows without an Element are passed over while searching.
                    if (element.Element != null)
                    {
                        // This lookup does not fall back to the type, even when RefillColumn was
                        // asked for type parameters. A type-only parameter gives no column.
                        parameter = ParameterUtils.GetParameter(element.Element, parameterName);
                        if (parameter != null)
                        {
                            // Storage types outside the four listed add no column, and the loop
                            // still stops at the break.
                            switch (parameter.StorageType)
                            {
                                default:
                                    break;

                                case StorageType.Integer:

                                    // Yes/No integers get a bool column, and other integers an int
                                    // column.
                                    if (parameter.Definition.ParameterType == ParameterType.YesNo)
                                    {
                                        dataTableToRefill.Columns.Add(parameterName, typeof(bool));
                                    }
                                    else
                                    {
                                        dataTableToRefill.Columns.Add(parameterName, typeof(int));
                                    }
                                    break;

                                case StorageType.Double:
                                    dataTableToRefill.Columns.Add(parameterName, typeof(double));
                                    break;

                                case StorageType.String:
                                    dataTableToRefill.Columns.Add(parameterName, typeof(string));
                                    break;

                                case StorageType.ElementId:
                                    dataTableToRefill.Columns.Add(parameterName, typeof(string));
                                    break;
                            }

                            // The break leaves the row loop after the first column is added.
                            break;
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Maps a storage type to a column type. Yes/No integers map to bool, ElementId maps to
        /// string because the cell holds a name, and unknown storage types also map to string.
        /// </summary>
        public static Type GetColumnTypeFromParameterStorageType(StorageType parameterStorageType, ParameterType parameterType = ParameterType.Invalid)
        {
            // Maps the storage type alone, plus the parameter type for Yes/No. VIEW_DISCIPLINE is
            // not special here.
            switch (parameterStorageType)
            {
                case StorageType.Integer:
                    {
                        // Only Yes/No integers map to bool. ParameterType.Invalid, the default,
                        // gives int.
                        if (parameterType == ParameterType.YesNo)
                        {
                            return typeof(bool);
                        }

                        return typeof(int);
                    }
                case StorageType.Double:
                    {
                        return typeof(double);
                    }
                case StorageType.String:
                    {
                        return typeof(string);
                    }
                case StorageType.ElementId:
                    {
                        return typeof(string);
                    }
                // Any other storage type falls back to string.
                default:
                    {
                        return typeof(string);
                    }
            }
        }

        /// <summary>
        /// Writes one parameter into the named column with the same conversions as row building:
        /// Yes/No to bool, doubles rounded through MyUnit, and ids to names.
        /// </summary>
        private static void SetRowColumn(string parameterName, DataRow row, ElementInfoCS e, Parameter p)
        {
            // Storage types outside the four listed write nothing.
            switch (p.StorageType)
            {
                default:
                    break;

                case StorageType.Integer:
                    // Any positive integer becomes true.
                    if (p.Definition.ParameterType == ParameterType.YesNo)
                    {
                        row[parameterName] = p.AsInteger() > 0 ? true : false;
                    }
                    else
                    {
                        row[parameterName] = p.AsInteger();
                    }
                    break;

                case StorageType.Double:
                    // Doubles are converted and rounded through MyUnit.
                    row[parameterName] = MyUnit.CovertFromApiWithRounding(p);
                    break;

                case StorageType.String:
                    row[parameterName] = p.AsString();
                    break;

                case StorageType.ElementId:
                    ElementId id = p.AsElementId();
                    // A non-negative id is looked up as an element in the same document.
                    if (id != null && id.IntegerValue >= 0)
                    {
                        //ischem Element
                        Element elementid = CollectorUtils.GetElement(e.Element.Document, id);
                        // If the id resolves to no element, Name throws to RefillColumn's catch,
                        // and the name is not registered.
                        row[parameterName] = elementid.Name;
                    }
                    else
                    {
                        // A negative id other than InvalidElementId is looked up as a category.
                        if (id != ElementId.InvalidElementId)
                        {
                            //ischem Category
                            try
                            {
                                Category c = CollectorUtils.GetCategory(e.Element.Document, id.IntegerValue);
                                if (c != null)
                                {
                                    row[p.Definition.Name] = c.Name;
                                }
                                else
                                {
                                    row[p.Definition.Name] = "";
                                }
                            }
                            catch
                            {
                                row[p.Definition.Name] = "";
                            }
                        }
                        else
                        {
                            // InvalidElementId writes an empty string.
                            row[parameterName] = "";
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds in place every row whose element has the same FullId as el, reading all of its
        /// visible parameters again through ProceedElement.
        /// </summary>
        public static void UpdateData(Element el, ref DataTable dt, Action<ElementInfoCS> AdditionalInfoCollector)
        {
            // Tables without the element and editable-name columns are left unchanged.
            if (dt.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid) && dt.Columns.Contains(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName))
            {
                // The fresh wrapper replaces the object held by each matching row.
                ElementInfoCS eNew = new ElementInfoCS(el, true);
                if (AdditionalInfoCollector != null)
                {
                    AdditionalInfoCollector(eNew);
                }

                // FullId is the only match key.
                String idNew = eNew.FullId;

                // Every row with this FullId is rebuilt, not only the first.
                foreach (DataRow dr in dt.Rows)
                {
                    // The collector is called for every row, matched or not.
                    ElementInfoCS e = dr[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] as ElementInfoCS;
                    if (AdditionalInfoCollector != null)
                    {
                        AdditionalInfoCollector(e);
                    }

                    // Rows without an ElementInfoCS are skipped.
                    if (e != null)
                        if (e.FullId == idNew)
                        {
                            int rowCounter = 0; // new rowCounter
                            // The row is passed in, so ProceedElement overwrites it and does not
                            // append a new one.
                            ProceedElement(null, true, eNew, ref dt, ref rowCounter, dr);
                        }
                }

            }



        }
    }

}
