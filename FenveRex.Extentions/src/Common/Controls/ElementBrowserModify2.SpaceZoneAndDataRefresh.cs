/*
 * Moves the spaces behind the selected grid rows into a zone, keeps a cache of the document's
 * non-default zones, and refreshes or snapshots the element grid while keeping what the user was
 * viewing. A zone change reads each row's hidden element column, edits the Revit zones, deletes
 * zones it left empty and then writes the new zone name into the bound DataTable. Both refresh
 * methods follow one sequence: capture filters, sort, shown elements and grid state, rebuild the
 * data, narrow the rows back to those elements, reapply filters and sort, restore grid state, then
 * invoke AfterSelectParameters. StoreFormState must run before RestoreFormState, because the
 * restore reads the snapshot it creates. The methods share bidBrowser, _allElements,
 * selectedParameters, _zones and _bem.
 */
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Panel = System.Windows.Forms.Panel;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Tallenex.Mui;
using Autodesk.Revit.DB.Plumbing;
using Tallenex.Gui.Forms;
using NordeMex.ElementExtentions.StorageClasses;
using Autodesk.Revit.UI;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{

    public partial class ElementBrowserModify2 : UserControl
    {
        /// <summary>
        /// Returns false only when Revit rejects adding the spaces to zone. In that case no emptied
        /// zone is deleted and the grid is not updated. Otherwise it returns true, even when some
        /// rows held no space.
        /// </summary>
        private bool ChangeSpaceZone(Zone zone)
        {
            // A row with several selected cells appears only once in this list, so each space is
            // handled once per call.
            List<DataGridViewRow> uniqueSelectedRows =
               bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow).Distinct().ToList();

            // Records each zone that lost a space, once per zone. The list is checked at the end
            // to delete zones that were left without spaces.
            List<Zone> oldZone = new List<Zone>();

            // Gathers every space that is found, so that all of them join the target zone in a
            // single AddSpaces call.
            SpaceSet newSpaceSet = new SpaceSet();

            foreach (DataGridViewRow row in uniqueSelectedRows)
            {
                Space space = null;
                // A row is skipped when the grid has no hidden element column, when its cell holds
                // DBNull, or when its element is not a Space.
                if (bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                {
                    if (!(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is DBNull))
                    {
                        ElementInfoCS id = (ElementInfoCS)row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;


                        if (id.Element != null)
                        {
                            space = id.Element as Space;
                            if (id.Element.Id != null) ;
                        }
                    }
                }

                if (space != null)
                {
                    newSpaceSet.Insert(space);

                    // A one-item set is used so that the space leaves only its own current zone.
                    // Spaces from different rows can belong to different zones.
                    SpaceSet spaceSet = new SpaceSet();
                    spaceSet.Insert(space);
                    // Any failure while reading or leaving the old zone is ignored. The space
                    // stays in newSpaceSet and is still added to the target zone below.
                    try
                    {
                        // ElementComparer is used so that a zone reached through several spaces is
                        // recorded only once.
                        if (!oldZone.Contains(space.Zone, ElementComparer<Zone>.Instance))
                        {
                            oldZone.Add(space.Zone);
                        }
                        space.Zone.RemoveSpaces(spaceSet);
                    }
                    catch
                    {

                    }
                }
            }

            // Only Revit's InvalidOperationException is handled here. It is logged, and the method
            // returns false before any zone is deleted or the grid is touched. Other exception
            // types are not caught in this method.
            try
            {
                zone.AddSpaces(newSpaceSet);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(ex);
                return false;
            }

            foreach (Zone  z in oldZone.Select(t=>t))
            {
                if (z != null)
                {
                    // A zone is deleted only when this move emptied it and it is not a default
                    // zone. A default zone is never removed here.
                    if (z.Spaces.Size == 0 && !z.IsDefaultZone)
                    {
                        // remove
                        Zone defZone = Zones.Where(t => t.Name == z.Name && !t.IsDefaultZone).Single();
                        // The Single lookup just above throws unless exactly one cached
                        // non-default zone has z's name, and this method does not catch that
                        // exception. Removing the entry keeps the Zones cache matching the
                        // document before z itself is deleted.
                        Zones.Remove(defZone);
                        DocumentUtils.DeleteElement(uiApp.ActiveUIDocument.Document, z);
                    }
                }
            }


            // The grid's bound table is edited directly, so the zone columns show the new name
            // without reloading any data from Revit.
            DataTable data = bidBrowser.dataGridView.DataSource as DataTable;
            if (data.Columns.Contains(GlobalConstantsBid.ColumnName_Zone_Name) ||
                data.Columns.Contains(GlobalConstantsBid.ColumnName_Zone))
            {
                // Turns each grid row into its DataRow. A row bound through a DataView gives a
                // DataRowView, whose Row property is the underlying DataRow.
                List<DataRow> uniqueDataRows = new List<DataRow>();
                foreach (DataGridViewRow row in uniqueSelectedRows)
                {
                    DataRow r = null;
                    if (row.DataBoundItem is DataRow)
                    {
                        r = row.DataBoundItem as DataRow;
                    }
                    else
                    {
                        r = ((DataRowView)row.DataBoundItem).Row;
                    }
                    uniqueDataRows.Add(r);
                }


                bool isComboZone = false;
                bool isComboZoneName = false;

                // SetField on a read-only column of an existing row throws, so the ReadOnly flag
                // is lifted before the write.
                if (data.Columns.Contains(GlobalConstantsBid.ColumnName_Zone_Name))
                {
                    data.Columns[GlobalConstantsBid.ColumnName_Zone_Name].ReadOnly = false;
                    isComboZoneName = true;
                }
                if (data.Columns.Contains(GlobalConstantsBid.ColumnName_Zone))
                {
                    data.Columns[GlobalConstantsBid.ColumnName_Zone].ReadOnly = false;
                    isComboZone = true;
                }

                // A failed write is ignored, so the rows after it can keep the old zone name.
                try
                {
                    foreach (DataRow row in uniqueDataRows)
                    {
                        if (data.Columns.Contains(GlobalConstantsBid.ColumnName_Zone_Name))
                        {
                            // Both zone columns receive the same value, the name of the target
                            // zone.
                            row.SetField<string>(GlobalConstantsBid.ColumnName_Zone_Name, zone.Name);
                        }
                        if (data.Columns.Contains(GlobalConstantsBid.ColumnName_Zone))
                        {
                           row.SetField<string>(GlobalConstantsBid.ColumnName_Zone, zone.Name);
                        }
                    }
                }
                catch
                {
                }

                // Once the writes are done, the Zone_Name column is made read-only again.
                if (data.Columns.Contains(GlobalConstantsBid.ColumnName_Zone_Name) && isComboZoneName)
                {
                    data.Columns[GlobalConstantsBid.ColumnName_Zone_Name].ReadOnly = true;
                }
                if (data.Columns.Contains(GlobalConstantsBid.ColumnName_Zone) && isComboZone)
                {
                    data.Columns[GlobalConstantsBid.ColumnName_Zone].ReadOnly = false;
                }
            }
            // update zone
            data.AcceptChanges();
            // The AcceptChanges call just above marks the edited rows as unchanged, so the name
            // edits are not reported as pending changes. The table is then bound to the grid
            // again.
            bidBrowser.dataGridView.DataSource = data;


            return true;
        }


        /// <summary>
        /// Creates a zone named newZoneName and moves the spaces of all selected rows into it. The
        /// level and phase of the new zone come only from the space in the first selected row. If
        /// that row holds no space, nothing is created, even when later rows hold spaces.
        /// </summary>
        private void ChangeSpaceZone(string newZoneName)
        {
            List<DataGridViewRow> uniqueSelectedRows =
                bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow).Distinct().ToList();
            if (uniqueSelectedRows.Count > 0)
            {
                // Only this first distinct row decides the level and phase. Which row comes first
                // follows the order of the SelectedCells collection.
                DataGridViewRow row = uniqueSelectedRows.First();
                ElementId levelId = null;
                Space space = null;
                if (bidBrowser.dataGridView.Columns.Contains(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid))
                {
                    if (!(row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value is DBNull))
                    {
                        ElementInfoCS id = (ElementInfoCS)row.Cells[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid].Value;


                        if (id.Element != null)
                        {
                            space = id.Element as Space;
                            if (id.Element.Id != null) levelId = id.Element.Id;
                        }
                    }
                }

                if (space != null)
                {

                    // levelId is overwritten with the phase id read from the space's ROOM_PHASE
                    // parameter, so the new zone is created in the same phase as that space.
                    levelId = ParameterUtils.GetParameter(space, BuiltInParameter.ROOM_PHASE).AsElementId();

                    // The result is cast with "as", so an element that is not a Phase becomes null
                    // before it is passed to NewZone.
                    Phase phase = CollectorUtils.GetElement(uiApp.ActiveUIDocument.Document, levelId) as Phase;

                    Zone zone;
                    try
                    {
                        // NewZone modifies the document, which the Revit API allows only inside an
                        // open transaction, so callers must have one running. The catch rethrows
                        // the exception unchanged, so any failure reaches the caller.
                        zone = uiApp.ActiveUIDocument.Document.Create.NewZone(space.Level, phase);
                    }
                    catch 
                    {
                        throw;
                    }

                    zone.Name = newZoneName;

                    // The new zone joins the cache only if no cached zone already has this name.
                    // With a duplicate name the zone still exists in the document, but the cache
                    // keeps the older entry.
                    if (!Zones.Any(t => t.Name == newZoneName))
                    {
                        Zones.Add(zone);
                    }

                    // A false result means Revit rejected adding the spaces. The user only sees a
                    // message asking them to try again.
                    bool err = ChangeSpaceZone(zone);

                    if (!err)
                    {
                        MessageBox.Show(@"Unexpected Error Ocuured. Pleas try again.");
                    }
                }
            }
        }

        /// <summary>
        /// A lazily filled cache of the document's non-default zones. It is collected only while
        /// _zones is empty, so a document with no such zones is scanned on every access. Once
        /// filled it is not read from the document again, which is why the zone-change methods add
        /// and remove its entries themselves.
        /// </summary>
        public List<Zone> Zones
        {
            get
            {
                if (_zones.Count == 0)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(uiApp.ActiveUIDocument.Document);

                    ElementClassFilter filter = new ElementClassFilter(typeof(Zone));

                    _zones.Clear();

                    IList<Element> eles = collector.WherePasses(filter).ToElements();

                    foreach (Element e in eles)
                    {
                        if (e is Autodesk.Revit.DB.Mechanical.Zone)
                        {
                            Zone z = e as Zone;

                            // Default zones are left out, so no entry in the cache has
                            // IsDefaultZone set to true.
                            if (!z.IsDefaultZone)
                            {
                                _zones.Add(z);
                            }
                        }
                    }
                }

                return _zones;
            }
        }

        /// <summary>
        /// This is true only when an AfterSelectParameters callback has been assigned, and both refresh methods
        /// invoke that callback at their end.
        /// </summary>
        public bool IsAfterSelectParametersDefined()
        {
            if (AfterSelectParameters == null)
            {
                return false;
            }
            return true;
        }

        #region slection

        /// <summary>
        /// Returns, in list order, the Revit elements in _allElements whose category has the
        /// integer id catId. Null wrappers, wrappers without an element and elements without a
        /// category are skipped. An exception while reading an element drops only that element.
        /// </summary>
        public List<Element> GetAllElementsAsElementsForCategory(int catId)
        {
            List<Element> sels = new List<Element>();

            foreach (var ele in _allElements)
            {
                if (ele != null)
                {
                    if (ele.Element != null)
                    {
                        {
                            ElementId elId = null;
                            try
                            {
                                elId = ele.Element.Id;
                                if (ele.Element.Category != null)
                                {
                                    if (ele.Element.Category.Id.IntegerValue == catId)
                                    {
                                        sels.Add(ele.Element);
                                    }
                                }
                            }
                            catch 
                            {
                                
                            }
                        }
                    }
                }
            }

            return sels;
        }

        /// <summary>
        /// Applies the same category test as above, but to GetSelectedElements instead of all
        /// loaded elements. Elements without a category are left out.
        /// </summary>
        public List<Element> GetSelectedElementsCategory(int catId)
        {
            List<Element> sels = GetSelectedElements();

            List<Element> sel = new List<Element>();
            foreach (var ele in sels)
            {
                if (ele.Category != null)
                {
                    if (ele.Category.Id.IntegerValue == catId)
                    {
                        sel.Add(ele);
                    }
                }
            }
            return sel;
        }

        /// <summary>
        /// Unwraps each non-null ElementInfoCS in _allElements to its Revit element, in list order.
        /// Duplicates are kept.
        /// </summary>
        public List<Element> GetAllElementsAsElements()
        {
            List<Element> sels = new List<Element>();

            foreach (var ele in _allElements)
            {
                if (ele != null)
                {
                    if (ele.Element != null)
                    {
                        {
                            sels.Add(ele.Element);
                        }
                    }
                }
            }

            return sels;
        }

        #endregion slection


        /// <summary>
        /// Marks a parameter as selected by name and appends it to the stored selection. Nothing
        /// happens when selectedParameters is null or already holds p.Name. If
        /// LoadSelectedParameters returns null, the name is still added to selectedParameters, but
        /// nothing is saved and the name is not recorded in _addedSelectedParametersByCommans.
        /// </summary>
        public void AddToSelectedParameters(ParameterInfo p)
        {
            if (selectedParameters != null)
            {
                if (!selectedParameters.Any(t => t == p.Name))
                {
                    selectedParameters.Add(p.Name);

                    // define also as a new selected parameter
                    var ps = LoadSelectedParameters();

                    if (ps != null)
                    {
                        ps.Add(p);
                        AddToSelectedParametersInfoList(p);

                        SaveSelectedParameters(ps);

                        // _addedSelectedParametersByCommans is created on first use and holds each
                        // name only once.
                        if (_addedSelectedParametersByCommans == null)
                        {
                            _addedSelectedParametersByCommans = new List<string>();
                        }

                        if (!_addedSelectedParametersByCommans.Any(t => t == p.Name))
                        {
                            _addedSelectedParametersByCommans.Add(p.Name);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Finds parameterName among the values of allParameters, then follows the same steps as
        /// the ParameterInfo overload. When no value has that name, FirstOrDefault returns a
        /// default pair whose Value is null, and the call does nothing. When several values match,
        /// the first one is used.
        /// </summary>
        public void AddToSelectedParameters(string parameterName)
        {
            if (selectedParameters != null)
            {
                if (!selectedParameters.Any(t => t == parameterName))
                {
                    KeyValuePair<string, ParameterInfo> _pair = allParameters.FirstOrDefault(t => t.Value.Name == parameterName);
                    if (_pair.Value != null)
                    {
                        selectedParameters.Add(parameterName);

                        // define also as a new selected parameter
                        var ps = LoadSelectedParameters();

                        if (ps != null)
                        {
                            ps.Add(_pair.Value);
                            AddToSelectedParametersInfoList(_pair.Value);

                            SaveSelectedParameters(ps);

                            if (_addedSelectedParametersByCommans == null)
                            {
                                _addedSelectedParametersByCommans = new List<string>();
                            }

                            if (!_addedSelectedParametersByCommans.Any(t => t == parameterName))
                            {
                                _addedSelectedParametersByCommans.Add(parameterName);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Adds p unless an entry with the same Guid is already present. The check is by Guid, not
        /// by name, so two entries can share a name but never a Guid. Any exception is swallowed.
        /// </summary>
        public void AddToSelectedParametersInfoList(ParameterInfo p)
        {
            try
            {
                if (!_selectedParametersInfoList.Any(t => t.Guid == p.Guid))
                {
                    _selectedParametersInfoList.Add(p);
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Refills only the named columns of the existing table instead of reloading all elements.
        /// A parameterNames list with items takes precedence over parameterName; for example,
        /// parameterNames = new List&lt;string&gt;() refills only parameterName. Every failure in
        /// the main block is swallowed, and the AfterSelectParameters callback and the grid repaint
        /// still run afterwards.
        /// </summary>
        public void RefreshDataLIGHT(string parameterName, List<string> parameterNames = null, bool regenerate = true, bool resetFilter = true, bool getParameterFromType = false)
        {
            try
            {
                if (regenerate)
                {
                    DocumentRefreshUtils.RegenerateDocument(uiApp.ActiveUIDocument.Document);
                }

                // first get state..................
                DataGridViewState dgState = new DataGridViewState(bidBrowser.dataGridView);

                // The grid state above is captured before any refill so that it can be restored at
                // the end. The refill receives the table by ref, so tableCollection may refer to a
                // different table after the call.
                DataTable tableCollection = bidBrowser._dataTable;

                if (parameterNames == null || (parameterNames != null && parameterNames.Count == 0))
                {
                    // A failure here is not caught locally. It skips the rest of the main block
                    // through the outer catch.
                    ElementsToDataTable.RefillColumn(ref tableCollection, parameterName, getParameterFromType);
                }
                else
                {
                    foreach (var pName in parameterNames)
                    {
                        // In the list case each name is refilled on its own. A failure is logged
                        // and the next name is still processed.
                        try
                        {
                            ElementsToDataTable.RefillColumn(ref tableCollection, pName, getParameterFromType);
                        }
                        catch (Exception ex)
                        {
                            NordeMex.DebugUtilities.DebugUtils.WriteLine(@"DataTable refil from list of parameter names", ex);
                        }
                    }
                }
                // With resetFilter false the table is refilled in place, and only the grid state
                // and the AfterSelectParameters callback below are reapplied.
                if (resetFilter)
                {
                    // Filters and sort are copied into new lists, so the values saved before Init
                    // are the ones assigned back afterwards.
                    List<KeyValue> existingRowFilter = new List<KeyValue>();
                    if (bidBrowser.RowFilter != null)
                    {
                        existingRowFilter.AddRange(bidBrowser.RowFilter);
                    }

                    List<string> existingSort = new List<string>();
                    if (bidBrowser.Sort != null)
                    {
                        existingSort.AddRange(bidBrowser.Sort);
                    }

                    List<KeyValue> existingRowFilterGrid = new List<KeyValue>();
                    if (bidBrowser.RowFilterGrid != null)
                    {
                        existingRowFilterGrid.AddRange(bidBrowser.RowFilterGrid);
                    }

                    // The elements of the rows shown before the refresh are used after Init to
                    // narrow the grid back to those rows.
                    HashSet<ElementInfoCS> currentSelectedRowsFromGridView = GetCurrentGridViewRows();


                    bidBrowser.Init(uiApp, tableCollection, selectedParameters, controler, _allElements, _allDocuments);
                    bidBrowser.RowCountChanged += SetRowsCountCallBack;



                    bidBrowser.AfterConfigure += bidBrowser.FillMoreElementInfoIfNeeded;

                    // The element manager is created only once and reused by later refreshes.
                    // GenerateElementSelectionFunction runs only at that first creation.
                    if (_bem == null)
                    {
                        _bem = new BidBrowserElementManagerModify2(bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, uiApp, pnDynamicSection);
                        _bem.GenerateElementSelectionFunction();
                    }

                    if (currentSelectedRowsFromGridView != null)
                    {
                        if (currentSelectedRowsFromGridView.Count > 0)
                        {
                            // Keeps only the rows whose element slot holds an ElementInfoCS from
                            // the saved set. Rows with an empty value list or a null element are
                            // dropped. When the saved set is empty, no filtering is applied.
                            bidBrowser.FilterRows((List<object> list) =>
                            {
                                if (list.Count > 0)
                                {
                                    if (list[(int)BidFieldsElementPisition.Element] != null)
                                    {
                                        ElementInfoCS el = (ElementInfoCS)list[(int)BidFieldsElementPisition.Element];
                                        return currentSelectedRowsFromGridView.Contains(el);
                                    }
                                }
                                return false;
                            });
                        }
                    }

                    // The row count callback receives the narrowed count before sort and filters
                    // are assigned back.
                    SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                    bidBrowser.Sort = existingSort;
                    bidBrowser.RowFilter = existingRowFilter;
                    bidBrowser.RowFilterGrid = existingRowFilterGrid;
                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();
                }

                // _deleteCompleted is false only while the grid state is restored, and it is set
                // to true before AfterSelectColumns runs. If _bem is still null, the first access
                // throws and the catch skips the whole state restore.
                try
                {
                    _bem._deleteCompleted = false;
                    dgState.RestoreState(bidBrowser.dataGridView);
                    _bem._deleteCompleted = true;
                    _bem._bidBrowser_AfterSelectColumns(null, null);
                }
                catch
                {
                }


            }
            catch
            {

            }

            // This runs even when the refresh above failed, because that failure was swallowed. A
            // failing callback is swallowed too.
            try
            {
                if (AfterSelectParameters != null)
                {
                    AfterSelectParameters(null, null);
                }
            }
            catch
            {

            }

            bidBrowser.dataGridView.Refresh();
        }

        /// <summary>
        /// Reloads all data through RefreshAllData while a progress window is shown, then restores
        /// filters, sort, shown rows and grid state. When newElementsCreated is true, the grid is
        /// not narrowed to the earlier elements. refreshElementInfo is passed straight to
        /// RefreshAllData.
        /// </summary>
        public void RefreshDataHEAVY(bool newElementsCreated = false, bool refreshElementInfo = false)
        {
            Progress.Show(Mui.Localization.GetString("globalCaptionProceedingData"), true);

            try
            {

                // first get state..................

                HashSet<ElementInfoCS> currentSelectedRowsFromGridView = GetCurrentGridViewRows();

                DataGridViewState dgState = new DataGridViewState(bidBrowser.dataGridView);


                List<KeyValue> existingRowFilter = new List<KeyValue>();
                if (bidBrowser.RowFilter != null)
                {
                    existingRowFilter.AddRange(bidBrowser.RowFilter);
                }

                List<string> existingSort = new List<string>();
                if (bidBrowser.Sort != null)
                {
                    existingSort.AddRange(bidBrowser.Sort);
                }

                List<KeyValue> existingRowFilterGrid = new List<KeyValue>();
                if (bidBrowser.RowFilterGrid != null)
                {
                    existingRowFilterGrid.AddRange(bidBrowser.RowFilterGrid);
                }

                // At most two passes run. For example, if every element shown before was deleted,
                // the first pass narrows the grid to zero rows. selectionCleared then becomes true
                // and the saved set is cleared. The second pass reloads without narrowing and
                // exits whatever the row count is.
                var selectionCleared = false;
                do
                {
                    RefreshAllData(refreshElementInfo);




                    // When newElementsCreated is true, no narrowing happens, so every reloaded row
                    // stays visible.
                    if (!newElementsCreated)
                    {
                        // try to get existing selection...
                        if (currentSelectedRowsFromGridView != null)
                        {
                            if (currentSelectedRowsFromGridView.Count > 0)
                            {
                                bidBrowser.FilterRows((List<object> list) =>
                                {
                                    if (list.Count > 0)
                                    {
                                        if (list[(int)BidFieldsElementPisition.Element] != null)
                                        {
                                            ElementInfoCS el = (ElementInfoCS)list[(int)BidFieldsElementPisition.Element];
                                            return currentSelectedRowsFromGridView.Contains(el);
                                        }
                                    }
                                    return false;
                                });
                            }
                        }

                    }

                    if (selectionCleared || bidBrowser.dataGridView.RowCount != 0)
                    {
                        break;
                    }
                    selectionCleared = true;
                    currentSelectedRowsFromGridView.Clear();
                } while (selectionCleared);

                SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                bidBrowser.Sort = existingSort;
                bidBrowser.RowFilter = existingRowFilter;
                bidBrowser.RowFilterGrid = existingRowFilterGrid;
                bidBrowser.CollectUiData();
                bidBrowser.SetUiData();

                // try to restore previous state
                try
                {
                    // As in RefreshDataLIGHT, _deleteCompleted is held false only during
                    // RestoreState. If _bem is null, this block throws and its catch skips it.
                    _bem._deleteCompleted = false;
                    dgState.RestoreState(bidBrowser.dataGridView);
                    _bem._deleteCompleted = true;
                    _bem._bidBrowser_AfterSelectColumns(null, null);
                }
                catch 
                {
                    
                }

                bidBrowser.dataGridView.Refresh();

            }
            catch
            {

            }

            // The callback and the hiding of the progress window come after the main catch, so
            // both happen even when the refresh failed.
            try
            {
                if (AfterSelectParameters != null)
                {
                    AfterSelectParameters(null, null);
                }
            }
            catch
            {

            }

            if (Progress.IsShown)
            {
                Progress.Hide();
            }

        }

        /// <summary>
        /// Snapshots the shown elements, grid state, sort and both filter lists into a new
        /// Modify2State, replacing any earlier snapshot. The lists are copied, so adding to or
        /// removing from the browser's lists later does not change the snapshot.
        /// </summary>
        public void StoreFormState()
        {
            _formState = new Modify2State();

            HashSet<ElementInfoCS> currentSelectedRowsFromGridView = GetCurrentGridViewRows();

            DataGridViewState dgState = new DataGridViewState(bidBrowser.dataGridView);

            List<KeyValue> existingRowFilter = new List<KeyValue>();
            if (bidBrowser.RowFilter != null)
            {
                existingRowFilter.AddRange(bidBrowser.RowFilter);
            }

            List<string> existingSort = new List<string>();
            if (bidBrowser.Sort != null)
            {
                existingSort.AddRange(bidBrowser.Sort);
            }

            List<KeyValue> existingRowFilterGrid = new List<KeyValue>();
            if (bidBrowser.RowFilterGrid != null)
            {
                existingRowFilterGrid.AddRange(bidBrowser.RowFilterGrid);
            }

            _formState.dgState = dgState;
            _formState.RowFilter = existingRowFilter;
            _formState.RowFilterGrid = existingRowFilterGrid;

            _formState.selectedElementsFromCurrentGridView = currentSelectedRowsFromGridView;

            _formState.Sort = existingSort;
        }

        /// <summary>
        /// Reapplies the last snapshot from StoreFormState in the same order the refresh methods
        /// use. It needs StoreFormState to have run first: with _formState null, the first access
        /// throws and the catch leaves the grid unchanged. Unlike the refresh methods, it does not
        /// touch _bem._deleteCompleted and does not call AfterSelectParameters.
        /// </summary>
        public void RestoreFormState()
        {
            // try to set existing selection...
            try
            {
                if (_formState.selectedElementsFromCurrentGridView != null)
                {
                    if (_formState.selectedElementsFromCurrentGridView.Count > 0)
                    {
                        bidBrowser.FilterRows((List<object> list) =>
                        {
                            if (list.Count > 0)
                            {
                                if (list[(int)BidFieldsElementPisition.Element] != null)
                                {
                                    ElementInfoCS el = (ElementInfoCS)list[(int)BidFieldsElementPisition.Element];
                                    return _formState.selectedElementsFromCurrentGridView.Contains(el);
                                }
                            }
                            return false;
                        });
                    }
                }

                SetRowsCountCallBack(bidBrowser.dataGridView.Rows.Count, null);

                bidBrowser.Sort = _formState.Sort;
                bidBrowser.RowFilter = _formState.RowFilter;
                bidBrowser.RowFilterGrid = _formState.RowFilterGrid;
                bidBrowser.CollectUiData();
                bidBrowser.SetUiData();

                _formState.dgState.RestoreState(bidBrowser.dataGridView);
                bidBrowser.dataGridView.Refresh();
            }
            catch
            {

            }

        }

        /// <summary>
        /// Returns each distinct category name held by the ElementInfoCS entries. Distinct is
        /// enumerated lazily inside the loop, so when an exception occurs, for example from a null
        /// entry, it is logged and the names gathered before it are returned.
        /// </summary>
        public List<string> GetAllElementsCategoriesNames()
        {
            List<string> names = new List<string>();
            try
            {
                IEnumerable<string> catNames = _allElements.Select(t => t.Category).Distinct();
                foreach (var catName in catNames)
                {
                    names.Add(catName);
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(@" GetSelectedCategoriesNames()  ",ex);

            }

            return names;
        }

        /// <summary>
        /// Returns the control's own list, not a copy, so any change a caller makes also changes
        /// _selectedCategories.
        /// </summary>
        public List<Category> GetSelectedCategories()
        {
            return _selectedCategories;
        }

        /// <summary>
        /// Replaces the element list that the selection and category methods above read. Nothing in
        /// this method refreshes the grid.
        /// </summary>
        public void SetAllElememts(List<ElementInfoCS> newWallElements)
        {
            _allElements = newWallElements;
        }



    }
}
