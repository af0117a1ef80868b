/*
 * Lets a user pick one or more Revit categories of a document in a grid dialog (FormShowData) and
 * returns them as Category objects. Every variant builds a DataTable with the Category object in a
 * hidden column and its display name in another, shows it modally over the Revit window, and reads
 * the chosen rows back when the result is OK. The static PromptSelectCategory picks by highlighted
 * rows. The instance prompts add a checkbox column and report checked rows through
 * selectedCategories; PromptSelectCategoryWithCategoryGroupingTabs spreads model, annotation and
 * analytical categories over tabs. Callers set the public fields first, call a prompt, then read
 * selectedCategories when it returns true. Grid handlers on this instance keep the checkboxes in
 * step with selection, mouse and keys, and keep the optional saved-configuration combo matched to
 * the current row's category.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.BID
{
    /// <summary>
    /// One instance serves one prompt: the handlers attached to the dialog's grid are instance
    /// methods, so while the dialog is open they read this object's multiSelect,
    /// preselectedCategories, _selectedRows, FormMultiConfigurationController and
    /// SavedConfiguration.
    /// </summary>
    public class ModifyElementsCategories
    {
       
        /// <summary>
        /// Column that holds the Category object itself; it is hidden in the grid and is how every
        /// reader maps a grid row or DataRow back to its category.
        /// </summary>
        private static string CategoryElement_FieldName="CategoryElement";
        /// <summary>
        /// Boolean checkbox column added only by the instance prompts; the static
        /// PromptSelectCategory builds no such column and attaches none of the handlers that read
        /// it.
        /// </summary>
        private static string Selection_FieldName = "Selection";
        /// <summary>
        /// Display-name column filled from the dictionary key; it is the default sort of every
        /// table and the column the type-ahead search in dataGrid_KeyPress scans.
        /// </summary>
        private static string Category_FieldName = "Category";


        private static Dictionary<int, string> _modelCategoryIds = null;
        /// <summary>
        /// Result list, replaced by a new empty list at the start of PropmtToSelectCategory and
        /// PromptSelectCategoryWithCategoryGroupingTabs, so it only holds the outcome of the latest
        /// prompt.
        /// </summary>
        public List<Category> selectedCategories;
        /// <summary>
        /// When false, checking is exclusive: SetMultiSelection clears every other checkbox, and
        /// the prompts return right after the first checked row they find.
        /// </summary>
        public bool multiSelect;
        /// <summary>
        /// Categories shown as already chosen; SetFormData checks them by Name when the dialog
        /// shows, SelectRow highlights one by Id, and the grouping prompt compares the result with
        /// them by Id.
        /// </summary>
        public List<Category> preselectedCategories;
        /// <summary>
        /// When non-empty, only categories whose Id.IntegerValue is in this set are offered; each
        /// id is also cast to BuiltInCategory to label it in the missing-categories message.
        /// </summary>
        public HashSet<int> categoryIds ;
        /// <summary>
        /// Ids from categoryIds that the List&lt;int&gt; overload of
        /// CheckAndFilterCategoriesWithGivenCategoryList found in some group; created on first
        /// match and never cleared in this class, so matches from an earlier call on the same
        /// instance still count.
        /// </summary>
        private HashSet<int> _foundCategoriesIds;


        /// <summary>
        /// Passed unchanged to CategoryUtils when the candidate categories are gathered.
        /// </summary>
        public List<int> excludedCategoryIds;
        /// <summary>
        /// When not null, replaces the localized dialog caption; when null in single-select mode,
        /// the form text is set to the localized single-category title instead.
        /// </summary>
        public string caption ;
        /// <summary>
        /// When set, the instance prompts add the SavedConfiguration combo to the dialog and
        /// ProceedFormMultiConfigurationController refills it whenever the current category
        /// changes.
        /// </summary>
        public FenveRex.Extentions.Common.Controls.Modify2.Controllers.MultiConfigurationController2 FormMultiConfigurationController;
        /// <summary>
        /// Recreated as a new ComboBox by each instance prompt that has a controller set;
        /// ProceedFormMultiConfigurationController reads it, so it has to exist before that method
        /// runs.
        /// </summary>
        public ComboBox SavedConfiguration;
        /// <summary>
        /// Forwarded only to CategoryUtils.GetGroupedAvailableCategories in the grouping prompt.
        /// </summary>
        public bool retrieveCategoriesWichOnlyAllowParameterBinding;
        public bool DoNotCheckForElementsInModel;
        /// <summary>
        /// Forwarded only to CategoryUtils.ChooseCategory in the parameterless instance
        /// PromptSelectCategory.
        /// </summary>
        public System.ComponentModel.CancelEventHandler CheckElementCategory;
        private Document _document;

        public ModifyElementsCategories(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// Takes the id filter and the preselection in one step; catsIds and selectedCategories are
        /// kept by reference, not copied.
        /// </summary>
        public ModifyElementsCategories(Document document, HashSet<int> catsIds, List<Category> selectedCategories)
        {
            _document = document;
            this.categoryIds = catsIds;
            this.preselectedCategories = selectedCategories;
        }

        /// <summary>
        /// Dialog width used only by PropmtToSelectCategory; it is overwritten with 475 when the
        /// saved-configuration combo is added.
        /// </summary>
        public int FormWidth = 300;
        
        /// <summary>
        /// Returns true when at least one category ends up in selectedCats, which is never null on
        /// return. Choice is by highlighted rows, since the table has no checkbox column; in
        /// single-select mode the first selected row wins and the method returns at once.
        /// </summary>
        public  static bool PromptSelectCategory(Document document, out List<Category> selectedCats, bool multiSelect = false, HashSet<int> categoryIds = null, List<int> excludedCategoryIds = null, string caption = null)
        {

            selectedCats = new List<Category>();

            // The dictionary maps display name to Category; the names become the visible column
            // and the sort key.
            Dictionary<string, Category> categories = CategoryUtils.ChooseCategory(document, excludedCategoryIds);

            // Filtering runs only when both the candidates and the wanted ids are non-empty;
            // otherwise every candidate is offered.
            if (categories != null && categories.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                Dictionary<string, Category> fileteredCategories = new Dictionary<string, Category>();

                foreach (var item in categories)
                {
                    if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        fileteredCategories.Add(item.Key, item.Value);

                    }
                }

                // If no candidate matches, the message lists every requested id, not only the
                // absent ones, and clearing the candidates makes the method fall through and
                // return false without showing the grid.
                if (fileteredCategories != null && fileteredCategories.Count > 0)
                {
                    categories.Clear();
                    categories = fileteredCategories;

                }
                else
                {

                      string missingCategories= string.Empty;
                    foreach (int id in categoryIds)
                    {
                        // Ids are treated as BuiltInCategory values only to look up a readable
                        // label for the message.
                        BuiltInCategory b=(BuiltInCategory)id;
                      
                        string bCatname=FenveRex.Extentions.Utilities.Utilities.GetLabelFor(document, b);

                                missingCategories= missingCategories+" - "+bCatname+"\n";
                    }

                    MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageMissingCategories"), missingCategories),
                        Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                    categories.Clear();
                }
            }

            if (categories != null && categories.Count > 0)
            {
                // Two columns only: the hidden Category object and its name; results are read from
                // the grid's highlighted rows.
                DataTable table = new DataTable();
                table.Columns.Add(CategoryElement_FieldName, typeof(Category));
                table.Columns.Add(Category_FieldName);

                foreach (KeyValuePair<string, Category> pair in categories)
                {
                    table.Rows.Add(pair.Value, pair.Key);
                }
                // Sorting the default view by name is what orders the rows the form is given.
                table.DefaultView.Sort = Category_FieldName;

                System.GC.Collect();

                string captionToShow = Tallenex.Mui.Localization.GetString("globalCaptionSelectCategories");
                if (caption != null)
                {
                    captionToShow = caption;
                }

                string s_category = Tallenex.Mui.Localization.GetString("globalCaptionCategory");


                // The progress window is hidden while the modal dialog is up and shown again
                // afterwards only if it was visible before.
                bool isShown = Tallenex.Gui.Forms.Progress.IsShown;

                Tallenex.Gui.Forms.Progress.Hide();

                // The bool, int and string arrays give one entry per table column, in column
                // order: the Category object column first, then the name column with the localized
                // header.
                FenveRex.Extentions.Common.Forms.FormShowData selectCategoryForm =
                    new FenveRex.Extentions.Common.Forms.FormShowData(
                        table.DefaultView,
                        captionToShow
                        , System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect,
                          new bool[] { false, true }
                        , new int[] { 10,  300 }
                        , new string[] { CategoryElement_FieldName, s_category }
                    );
                // Double-click is enabled on the form, so a row can be picked without the OK
                // button.
                selectCategoryForm.EnableDoubleClick();
                // The grid's MultiSelect follows the argument, so in single mode at most one row
                // can be highlighted.
                selectCategoryForm.dataGrid.MultiSelect = multiSelect;

                selectCategoryForm.Width = 300;

                // In single mode the form's message label is hidden, and the caption falls back to
                // the single-category title only when the caller gave none.
                if (!multiSelect)
                {
                    if (caption == null)
                    {
                        selectCategoryForm.Text = Tallenex.Mui.Localization.GetString("SelectCategoryForm");
                    }

                    selectCategoryForm._msg.Visible = false;
                }

                // The dialog is modal and owned by the Revit main window through the handler
                // object.
                DialogResult res = selectCategoryForm.ShowDialog(new FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.RevitOwnerWindowHandler());

                if (isShown)
                    Tallenex.Gui.Forms.Progress.Show(false);

                Category selectedCat = null;
                // On OK, every highlighted row is read; any other result leaves selectedCats empty
                // and the method returns false.
                if (res == DialogResult.OK)
                {
                    DataGridViewSelectedRowCollection selectedRows = selectCategoryForm.dataGrid.SelectedRows;
                     if (selectedRows!=null)
                     {

                       
                                    foreach (DataGridViewRow selectedRow in selectedRows)
                                    {
                                        try
                                        {
                                            // In multi mode rows are added only when no category
                                            // with the same Id is already in the list, so
                                            // duplicates collapse to one entry.
                                            if (multiSelect)
                                            {
                                                selectedCat = selectedRow.Cells[CategoryElement_FieldName].Value as Category;

                                                if (!selectedCats.Any(x => x.Id == selectedCat.Id))
                                                {
                                                    selectedCats.Add(selectedCat);
                                                }

                                            }
                                            else
                                            {

                                                // In single mode the first highlighted row is taken
                                                // and the method returns true at once; the remaining
                                                // rows are never looked at.
                                                selectedCat = selectedRow.Cells[CategoryElement_FieldName].Value as Category;
                                                selectedCats.Add(selectedCat);

                                                return true;
                                            }



                                        }
                                        catch
                                        {
                                        }
                                    }
                                  

                      }

                }
            }

            // True exactly when at least one category was taken from the grid.
            if (selectedCats.Count > 0)
            {

                return true;
            }

            return false;

        }

        /// <summary>
        /// Attached to the form's ShowDataAfterShown event only when preselectedCategories is set.
        /// It ticks rows whose category Name matches a preselected one, moves ticked rows to the
        /// top, and rebinds the grid so that order stays fixed. Errors are logged and swallowed,
        /// leaving the grid as it was.
        /// </summary>
        private void SetFormData(object sender, EventArgs e)
        {
            try
            {
                FenveRex.Extentions.Common.Forms.FormShowData f = sender as FenveRex.Extentions.Common.Forms.FormShowData;
                if (f != null)
                {
                    foreach (DataGridViewRow item in f.dataGrid.Rows)
                    {
                        Category cCategory = item.Cells[CategoryElement_FieldName].Value as Category;
                        if (cCategory != null)
                        {
                            bool preselected = false;
                            foreach (var psCategory in preselectedCategories)
                            {
                                // Matching is by Name, not by Id, so two categories with the same
                                // name are both ticked.
                                if (psCategory.Name == cCategory.Name)
                                {
                                    preselected = true;

                                    break;
                                }
                            }

                            if (preselected)
                            {
                                item.Cells[Selection_FieldName].Value = true;
                            }
                            else
                            {
                                item.Cells[Selection_FieldName].Value = false;
                            }
                        }
                    }

                    //// Sortieren
                    DataView dataView = f.dataGrid.DataSource as DataView;
                    // The rest runs only when the grid is bound to a DataView; with any other data
                    // source the ticks stay but no reordering happens.
                    if(dataView != null)
                    {
                        // Ticked rows come first, then names A to Z; for example, with Walls
                        // ticked and Doors, Floors unticked, the order is Walls, Doors, Floors.
                        dataView.Sort = Selection_FieldName + " DESC" + ", " + Category_FieldName + " ASC";
                        // The rows are copied, in sorted order, into an empty clone of the table,
                        // and its view gets an empty Sort, so later ticking does not move rows
                        // around.
                        DataTable sortedTable = dataView.Table.Clone();
                        sortedTable.DefaultView.Sort = "";

                        foreach (DataRowView row in dataView)
                        {
                            DataRow newRow = sortedTable.NewRow();
                            foreach (DataColumn column in sortedTable.Columns)
                            {
                                newRow[column.ColumnName] = row[column.ColumnName];
                            }
                            sortedTable.Rows.Add(newRow);
                        }
                        // Alte Datenquelle entkoppeln:
                        f.dataGrid.DataSource = null;
                        // Neu sortierte Datenquelle setzen:
                        f.dataGrid.DataSource = sortedTable.DefaultView;

                        // The grid is bound to a new view here, so the column headers, visibility
                        // and read-only flags are applied again.
                        SetFormFields(ref f);

                        // Forced, because the form's loaded flag may not be set yet when this
                        // event runs.
                        ProceedFormMultiConfigurationController(f.dataGrid, true);

                    }


                }
            }
            catch (Exception irr)
            {
                // Any failure during preselection is only logged.
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", irr);
            }

        }


        /// <summary>
        /// Applies the column layout shared by the instance prompts: the Category object column is
        /// hidden, only the Selection checkbox is editable, and the name column fills the remaining
        /// width. It also subscribes f_SetStatisticsEvent.
        /// </summary>
        private void SetFormFields(ref FenveRex.Extentions.Common.Forms.FormShowData f)
        {


            // Each call adds another subscription, so calling this twice on one form runs
            // f_SetStatisticsEvent twice per event.
            f.SetStatisticsEvent += new EventHandler(f_SetStatisticsEvent);

            f.dataGrid.Columns[CategoryElement_FieldName].Visible = false;
            f.dataGrid.Columns[CategoryElement_FieldName].HeaderText = "";
            f.dataGrid.Columns[Selection_FieldName].HeaderText = "";
            f.dataGrid.Columns[Category_FieldName].HeaderText = Tallenex.Mui.Localization.GetString("globalCaptionCategory");

            f.dataGrid.Columns[Category_FieldName].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;

            // The grid has to allow editing for the checkbox column to be clickable; the loop
            // below then locks every column except Selection.
            f.dataGrid.ReadOnly = false;

       
            f.dataGrid.Columns[CategoryElement_FieldName].Visible = false;




            foreach (DataGridViewColumn item in f.dataGrid.Columns)
            {
                item.ReadOnly = true;
            }

            // Only the checkbox column is editable, 50 pixels wide; the name column stays
            // read-only, which is the condition dataGrid_KeyPress tests before its type-ahead
            // search.
            f.dataGrid.Columns[Selection_FieldName].ReadOnly = false;
            f.dataGrid.Columns[Selection_FieldName].Width = 50;

            f.dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;

            // The checkbox column can be sorted by a header click, so checked rows can be gathered
            // at the top.
            f.dataGrid.Columns[Selection_FieldName].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;

        }


        /// <summary>
        /// Takes a snapshot of the highlighted rows at every mouse-up so
        /// dataGrid_CurrentCellDirtyStateChanged can apply one checkbox click to all of them.
        /// </summary>
        private void dataGrid_MouseUp(object sender, MouseEventArgs e)
        {
            var dgv= sender as DataGridView;
            if (dgv != null)
            {
                SetSelectedRows(dgv);
            }
        }

        /// <summary>
        /// Replaces _selectedRows with a fresh copy of the grid's current SelectedRows; errors are
        /// only logged.
        /// </summary>
        private void SetSelectedRows(DataGridView dgv)
        {
            try
            {

                _selectedRows = new List<DataGridViewRow>();

                foreach (DataGridViewRow item in dgv.SelectedRows)
                {
                    _selectedRows.Add(item);

                }

            }
            catch (Exception irr)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", irr);
            }
        }


        /// <summary>
        /// Runs when a cell edit starts. When the edit is in the Selection column, more than one
        /// row was highlighted at the last mouse-up, and the edited row is one of them, the new
        /// check state is copied to all those rows. The edit is then committed at once so the
        /// checkbox value lands in the data without leaving the cell.
        /// </summary>
        private void dataGrid_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
        {
            var dgv = sender as DataGridView;
            if (dgv != null)
            {
               // With zero or one remembered row, or an edit in another column, only the commit
               // below happens.
               if (_selectedRows != null && _selectedRows.Count > 1 && dgv.CurrentCell.OwningColumn.Name == Selection_FieldName)
                {
                   var currentRowIndex= dgv.CurrentCell.RowIndex;

                    var isSelectedRow = false;
                    foreach (DataGridViewRow selRow in _selectedRows)
                    {
                        if (selRow.Index == currentRowIndex)
                        {
                            isSelectedRow = true;
                            break;
                        }
                    }


                    if (isSelectedRow)
                    {
                       // The cell's Value still holds the state before the click, so its negation
                       // is the new state; for example, three highlighted unticked rows and a
                       // click on one of their boxes tick all three.
                       var  newValue = !(bool)dgv.Rows[currentRowIndex].Cells[Selection_FieldName].Value;
                        foreach (DataGridViewRow selRow in _selectedRows)
                        {

                            selRow.Cells[Selection_FieldName].Value = newValue;
                        }

                        // The snapshot is used up, so the next click on a single box affects only
                        // that box until the next mouse-up records a new set.
                        _selectedRows = null;
                    }


                }

                // Committing here pushes the checkbox change into the cell value right away
                // instead of when the cell loses focus.
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
             
            }
        }

        /// <summary>
        /// Subscribed in SetFormFields; empties the form's message label whenever the form raises
        /// its statistics event.
        /// </summary>
        private void f_SetStatisticsEvent(object sender, System.EventArgs e)
        {
            FenveRex.Extentions.Common.Forms.FormShowData f = sender as FenveRex.Extentions.Common.Forms.FormShowData;
            if (f != null)
            {
                f._msg.Text = "";
            }

        }


         /// <summary>
         /// Attached only in single-select mode, so moving the selection also moves the single tick
         /// to the newly current row.
         /// </summary>
         private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {

             SetMultiSelection(sender, true);
        }



        /// <summary>
        /// Rows highlighted at the last mouse-up; null after a multi-row toggle until the mouse is
        /// released again.
        /// </summary>
        private List<DataGridViewRow> _selectedRows;

      

        /// <summary>
        /// Refills the SavedConfiguration combo for the category of the current row, or of the
        /// first row when there is no current cell. Entry 0 is relabelled and selected, then the
        /// entry named in the stored grouping selection for that category is selected if one
        /// matches. Without a controller, or before the form is loaded unless forced, nothing
        /// happens; an empty grid or a null combo throws here and the catch only logs it.
        /// </summary>
        private void ProceedFormMultiConfigurationController(object sender, bool forceConfigurations = false)
        {
            try
            {

                var dgv = sender as DataGridView;
                if (dgv != null && FormMultiConfigurationController != null)
                {

                    var form = dgv.FindForm() as FenveRex.Extentions.Common.Forms.FormShowData;

                    // The loaded flag keeps selection changes made while the form is being filled
                    // from reloading configurations; callers that run before that point pass
                    // forceConfigurations.
                    if (form != null && (form._isLoded || forceConfigurations))
                    {

                        Category category = null;
                        if (dgv.CurrentCell == null)
                        {
                            category = dgv.Rows[0].Cells[CategoryElement_FieldName].Value as Category;
                        }
                        else
                        {
                            category = dgv.CurrentCell.OwningRow.Cells[CategoryElement_FieldName].Value as Category;
                        }

                        // The controller is given the combo and the category; what it fills in is
                        // up to the controller.
                        FormMultiConfigurationController.SetSavedConfiguration(SavedConfiguration, category);

                        DataView configurations = SavedConfiguration.DataSource as DataView;
                        if (configurations != null && configurations.Count > 0)
                        {
                            // The first entry's Files value is replaced with the localized get-all
                            // text and the change accepted, so the row is not left in a modified
                            // state; entry 0 is selected as the default.
                            configurations[0]["Files"] = Tallenex.Mui.Localization.GetString("globalCaptionGetAllData");
                            configurations.Table.AcceptChanges();
                            SavedConfiguration.SelectedIndex = 0;


                            // The stored selection is looked up per category, "grouping_" +
                            // FilePrefix + category name + ".xml"; with prefix P and category
                            // Walls the name is grouping_PWalls.xml.
                            var savedSelection = FenveRex.Extentions.Utilities.ApplicationData.DeserializeXml(typeof(FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilterSelected), "grouping_" + FormMultiConfigurationController.FilePrefix + category.Name + ".xml") as FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilterSelected;


                            // The first entry whose display text equals the stored
                            // ConfigurationName is selected; when none matches, entry 0 stays
                            // selected.
                            for (int i = 0; i < SavedConfiguration.Items.Count; i++)
                            {
                                DataRowView view = SavedConfiguration.Items[i] as DataRowView;

                                // If no file could be read, savedSelection is null and this throws; the catch
                                // then leaves index 0 selected.
                                if (view[SavedConfiguration.DisplayMember].ToString() == savedSelection.ConfigurationName)
                                {
                                    SavedConfiguration.SelectedIndex = i;
                                    break;
                                }


                            }

                        }


                    }

                }
            }
            catch (Exception irr)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", irr);
            }
        }


        /// <summary>
        /// Keeps the check state in step with the grid selection. In single-select mode every tick
        /// is cleared first and, when setNewValue is true, the current row is ticked; in
        /// multi-select mode no tick is touched. The saved-configuration combo is refreshed either
        /// way. It does nothing until the form's loaded flag is set, and errors are only logged.
        /// </summary>
        private void SetMultiSelection(object sender, bool setNewValue)
        {
            try
            {
                var dgv = sender as DataGridView;
                if (dgv != null)
                {
                    var form = dgv.FindForm() as FenveRex.Extentions.Common.Forms.FormShowData;

                    if (form != null && form._isLoded)
                    {

                        // Clearing every row first is what makes ticking exclusive in single mode.
                        if (!this.multiSelect)
                        {
                            foreach (DataGridViewRow row in dgv.Rows)
                            {
                                row.Cells[Selection_FieldName].Value = false;
                            }

                            if (setNewValue)
                            {
                                // A grid without a current cell throws here, and the catch below
                                // only logs it.
                                dgv.CurrentCell.OwningRow.Cells[Selection_FieldName].Value = true;
                            }
                        }

                        // Not forced, so this follows the same loaded-flag rule as the check
                        // above.
                        ProceedFormMultiConfigurationController(sender);

                    }

                }
            }
            catch (Exception irr)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", irr);
            }


        }


        /// <summary>
        /// Gathers model, annotation and analytical categories into up to three tabs and lets the
        /// user tick categories. On OK the ticked categories go into selectedCategories. It returns
        /// true only when something was chosen and, with a preselection, the choice differs from
        /// it. It shows the progress window while reading the project when none is shown yet, and
        /// hides it on the exit paths.
        /// </summary>
        public bool PromptSelectCategoryWithCategoryGroupingTabs()
        {

            // Remembers whether the progress window was opened here, so the final path hides it
            // only in that case.
            bool setProgressToHiden = false;
            if (!ProgressUtilities.IsShown())
            {
                ProgressUtilities.ShowProgress(Tallenex.Mui.Localization.GetString("messageReadingProject"), true);

                setProgressToHiden = true;

            }


            selectedCategories = new List<Category>();


            Dictionary<string, Category> modelCategories = new Dictionary<string, Category>();
            Dictionary<string, Category> annotationCategories = new Dictionary<string, Category>();
            Dictionary<string, Category> analyticalModelCategories = new Dictionary<string, Category>();



            // The three dictionaries are filled by reference; the two flags are passed through to
            // CategoryUtils.
            CategoryUtils.GetGroupedAvailableCategories(_document, excludedCategoryIds, ref modelCategories, ref annotationCategories, ref analyticalModelCategories, retrieveCategoriesWichOnlyAllowParameterBinding, DoNotCheckForElementsInModel);

            if ((modelCategories != null && modelCategories.Count > 0) || (annotationCategories!=null && annotationCategories.Count>0)
                || (analyticalModelCategories!=null && analyticalModelCategories.Count>0))
            {

                List<int> missingCategoriesIds = new List<int>();


                // Each group is filtered with the List<int> overload, so missingCategoriesIds
                // collects ids absent from a group and drops them once a later group contains
                // them. For example, with ids a and b, an annotation group holding neither adds
                // both, and a model group holding a then removes a.
                if (modelCategories != null &&  categoryIds != null && categoryIds.Count > 0)
                {   

                    modelCategories= CheckAndFilterCategoriesWithGivenCategoryList(modelCategories, ref missingCategoriesIds);
                }

                if (annotationCategories != null && categoryIds != null && categoryIds.Count > 0)
                {

                    annotationCategories = CheckAndFilterCategoriesWithGivenCategoryList(annotationCategories, ref missingCategoriesIds);
                }

                if (analyticalModelCategories != null && categoryIds != null && categoryIds.Count > 0)
                {

                    analyticalModelCategories = CheckAndFilterCategoriesWithGivenCategoryList(analyticalModelCategories, ref missingCategoriesIds);
                }



                if (categoryIds != null && categoryIds.Count > 0)
                {

                    // The message is shown only when none of the requested ids was found in any
                    // group; if at least one was found, the dialog opens with the matching groups
                    // alone and the absent ids are dropped without notice.
                    if (_foundCategoriesIds == null || (_foundCategoriesIds != null && _foundCategoriesIds.Count == 0))
                    {

                        if (missingCategoriesIds != null && missingCategoriesIds.Count > 0)
                        {
                            string missingCategories = string.Empty;
                            foreach (int id in missingCategoriesIds)
                            {
                                BuiltInCategory b = (BuiltInCategory)id;

                                string bCatName = FenveRex.Extentions.Utilities.Utilities.GetLabelFor(_document, b);

                                missingCategories = missingCategories + " - " + bCatName + "\n";
                            }

                            // Returning false here ends the prompt before any dialog is built.
                            if (!string.IsNullOrWhiteSpace(missingCategories))
                            {
                                ProgressUtilities.Hide();
                                MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageMissingCategories"), missingCategories),
                                Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                                return false;
                            }
                        }
                    }
                }

                // Filtering can empty every group; then the else branch below hides the progress
                // window and returns false.
                if ((modelCategories != null && modelCategories.Count > 0)
                    || (annotationCategories != null && annotationCategories.Count > 0)
                    || (analyticalModelCategories != null && analyticalModelCategories.Count > 0)
                    )
                {
                    DataTable modelTable = null;
                    // Each non-empty group gets its own table with the Category object, an
                    // unticked Selection box and the name, sorted by name.
                    if (modelCategories != null && modelCategories.Count > 0)
                    {
                        modelTable = new DataTable();
                        modelTable.Columns.Add(CategoryElement_FieldName, typeof(Category));
                        modelTable.Columns.Add(Selection_FieldName, typeof(bool));
                        modelTable.Columns.Add(Category_FieldName);


                       

                        foreach (KeyValuePair<string, Category> pair in modelCategories)
                        {
                            modelTable.Rows.Add(pair.Value, false, pair.Key);
                        }

                        modelTable.DefaultView.Sort = Category_FieldName;

                    }

                    DataTable annotationTable = null;
                    if (annotationCategories != null && annotationCategories.Count > 0)
                    {
                        annotationTable = new DataTable();
                        annotationTable.Columns.Add(CategoryElement_FieldName, typeof(Category));
                        annotationTable.Columns.Add(Selection_FieldName, typeof(bool));
                        annotationTable.Columns.Add(Category_FieldName);

                        foreach (KeyValuePair<string, Category> pair in annotationCategories)
                        {
                            annotationTable.Rows.Add(pair.Value, false, pair.Key);
                        }

                        annotationTable.DefaultView.Sort = Category_FieldName;
                    }

                    DataTable analyticalModelTable = null;
                    if (analyticalModelCategories != null && analyticalModelCategories.Count > 0)
                    {
                        analyticalModelTable = new DataTable();
                        analyticalModelTable.Columns.Add(CategoryElement_FieldName, typeof(Category));
                        analyticalModelTable.Columns.Add(Selection_FieldName, typeof(bool));
                        analyticalModelTable.Columns.Add(Category_FieldName);



                        foreach (KeyValuePair<string, Category> pair in analyticalModelCategories)
                        {
                            analyticalModelTable.Rows.Add(pair.Value, false, pair.Key);
                        }

                        analyticalModelTable.DefaultView.Sort = Category_FieldName;

                    }




                    string captionToShow = Tallenex.Mui.Localization.GetString("SelectCategoryForm");

                    if (caption != null)
                    {
                        captionToShow = caption;
                    }


                    string s_category = Tallenex.Mui.Localization.GetString("globalCaptionCategory");

                    // The localized tab title is the key, and only groups with a table get a tab,
                    // so a document without analytical categories shows two tabs.
                    Dictionary<string, DataTable> tableDic = new Dictionary<string, DataTable>();

                    if (modelTable != null)
                    {
                        tableDic.Add(Tallenex.Mui.Localization.GetString("tabPageModelCategories"), modelTable);
                    }
                    if (annotationTable != null)
                    {
                        tableDic.Add(Tallenex.Mui.Localization.GetString("tabPageAnnotationCategories"), annotationTable);
                    }
                    if (analyticalModelTable != null)
                    {
                        tableDic.Add(Tallenex.Mui.Localization.GetString("tabPageAnalyticalModelCategories"), analyticalModelTable);

                    }

                    bool isShown = ProgressUtilities.IsShown();

                    FenveRex.Extentions.Common.Forms.FormShowData selectCategoryForm =
                        new FenveRex.Extentions.Common.Forms.FormShowData(
                            tableDic
                            , captionToShow
                            , System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect,
                              new bool[] { false, true, true }
                            , new int[] { 10, 50, 300 }
                            , new string[] { CategoryElement_FieldName, " ", s_category }
                        );

                    // The grid's MultiSelect only decides how many rows can be highlighted at
                    // once; ticking is limited separately by SetMultiSelection.
                    selectCategoryForm.dataGrid.MultiSelect = multiSelect;

                    // The preselection is applied after the form is shown, because SetFormData
                    // works on the grid rows that exist only then.
                    if (preselectedCategories != null)
                    {
                        selectCategoryForm.ShowDataAfterShown += SetFormData;
                    }

                    // Both handlers together make a checkbox click on one of several highlighted
                    // rows tick or untick all of them.
                    selectCategoryForm.dataGrid.CurrentCellDirtyStateChanged += dataGrid_CurrentCellDirtyStateChanged;

                    selectCategoryForm.dataGrid.MouseUp += dataGrid_MouseUp; ;

                    selectCategoryForm.Width = 400;

                    // In single mode the message label is hidden and selection changes move the
                    // single tick.
                    if (!multiSelect)
                    {
                        if (caption == null)
                        {
                            selectCategoryForm.Text = Tallenex.Mui.Localization.GetString("SelectCategoryForm");
                        }
                        selectCategoryForm._msg.Visible = false;

                        selectCategoryForm.dataGrid.SelectionChanged += dataGrid_SelectionChanged;
                    }
                    

                    // Must run before the dialog opens, since the key and click handlers rely on
                    // the checkbox column being the only editable one.
                    SetFormFields(ref selectCategoryForm);
                    try
                    {
                        // The form's own key handler is taken off and this class's handler put on,
                        // so spacebar toggling and first-letter search use the rules of
                        // SetMultiSelection.
                        selectCategoryForm.dataGrid.KeyPress -= new KeyPressEventHandler(selectCategoryForm.dataGrid_KeyPress);
                    }
                    catch { }

                    try
                    {
                        selectCategoryForm.dataGrid.KeyPress += new KeyPressEventHandler(dataGrid_KeyPress);
                    }
                    catch { }

                    // With a controller set, a drop-down list combo is put into the form's layout
                    // container and the form is widened to 475 to fit it.
                    if (FormMultiConfigurationController != null)
                    {

                        this.SavedConfiguration = new ComboBox();
                        this.SavedConfiguration.Dock = DockStyle.Fill;
                        this.SavedConfiguration.FormattingEnabled = true;
                        this.SavedConfiguration.Location = new System.Drawing.Point(0, 0);
                        this.SavedConfiguration.Name = "comboBoxSavedConfiguration";
                        this.SavedConfiguration.Size = new System.Drawing.Size(300, 23);
                        this.SavedConfiguration.TabIndex = 0;
                        this.SavedConfiguration.Anchor = ((AnchorStyles)(AnchorStyles.Left | AnchorStyles.Bottom));
                        this.SavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;


                        selectCategoryForm.tableLayoutPanelContainer.Controls.Add(this.SavedConfiguration, 1, 0);
                        selectCategoryForm.Width = 475;

                        // Without a preselection the combo is filled now for the first row; with
                        // one, SetFormData or SelectRow fills it for the preselected category.
                        if (preselectedCategories == null)
                        {
                            ProceedFormMultiConfigurationController(selectCategoryForm.dataGrid, true);
                        }
                    }

                    if (preselectedCategories != null)
                    {

                        // A single preselected category is also highlighted and made the current
                        // cell; larger preselections are only ticked by SetFormData.
                        if (preselectedCategories.Count == 1)
                        {
                            SelectRow(selectCategoryForm, preselectedCategories);

                        }

                    }

                    // The progress window is hidden before the modal dialog opens and shown again
                    // afterwards if it had been visible.
                    ProgressUtilities.Hide();




                    DialogResult res = selectCategoryForm.ShowDialog(new FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.RevitOwnerWindowHandler());

                    if (isShown)
                        ProgressUtilities.ShowProgress(false);


                    Category selectedCat = null;
                    if (res == DialogResult.OK)
                    {
                        if (multiSelect)
                        {
                            // In multi mode ticks are read from every tab's table in the form's
                            // _groupedTabels, so categories ticked on hidden tabs count too.
                            foreach (var dic in selectCategoryForm._groupedTabels)
                            {

                                if (dic.Value != null)
                                {
                                    foreach (DataRow checkedRow in dic.Value.Rows)
                                    {
                                        try
                                        {
                                            if ((bool)checkedRow[Selection_FieldName])
                                            {
                                                selectedCategories.Add((Category)checkedRow[CategoryElement_FieldName]);
                                            }

                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {

                            // In single mode only the grid's rows are scanned, and the first
                            // ticked row is returned at once.
                            List<DataGridViewRow> rows= NordeMex.Utilities.DgvUtils.GetDataGridViewRows(selectCategoryForm.dataGrid);

                            // Every row's Selection value is cast to bool, so a row without a bool
                            // there throws before any row is returned.
                            var checkedRows = rows.Select(item => new { item, isSelected = (bool)item.Cells[Selection_FieldName].Value })
                                         .Where(a => a.isSelected == true).Select(a => a.item);
                            if (checkedRows != null)
                            {

                                foreach (DataGridViewRow checkedRow in checkedRows)
                                {

                                    try
                                    {



                                        selectedCat = checkedRow.Cells[CategoryElement_FieldName].Value as Category;
                                        selectedCategories.Add(selectedCat);
                                        return true;

                                    }
                                    catch
                                    {
                                    }
                                }
                            }

                        }

                    }
                }
                else
                {
                    ProgressUtilities.Hide();

                    return false;
                }
            }


            // A multi-select result that holds the same categories as the preselection, compared
            // by Id and count, counts as no change and returns false. For example, preselected
            // Walls and Doors with both left ticked gives false, while ticking Floors as well
            // makes the counts 3 and 2, so the result is true.
            if (preselectedCategories != null && preselectedCategories.Count > 0 && selectedCategories != null && selectedCategories.Count > 0 && selectedCategories.Count == preselectedCategories.Count)

            {

                bool sameAsPreselected = true;
                foreach (Category c in selectedCategories)
                {
                    if (preselectedCategories.Any(cP => cP.Id.IntegerValue == c.Id.IntegerValue))
                    {


                    }
                    else
                    {
                        sameAsPreselected = false;
                        break;
                    }

                }

                if (sameAsPreselected)
                {
                    // nothing changed
                    ProgressUtilities.Hide();

                    return false;
                }

            }

            // Any other non-empty result returns true; an empty one, including a cancelled dialog,
            // falls through to false.
            if (selectedCategories != null && selectedCategories.Count > 0)
            {


                ProgressUtilities.Hide();

                return true;
            }

           


            if (setProgressToHiden)
            {
                ProgressUtilities.Hide();
            }

            return false;


        }



        /// <summary>
        /// Highlights the grid row whose category Id equals the only preselected category, makes
        /// its name cell current and forces the saved-configuration refresh for it. With any other
        /// preselection count it does nothing, and errors are swallowed.
        /// </summary>
        private void SelectRow(FenveRex.Extentions.Common.Forms.FormShowData selectCategoryForm, List<Category> preselectedCategories)
        {
            try
            {
                if (selectCategoryForm != null && preselectedCategories != null && preselectedCategories.Count == 1)
                {
                    foreach (DataGridViewRow item in selectCategoryForm.dataGrid.Rows)
                    {
                        Category catInGrid = item.Cells[CategoryElement_FieldName].Value as Category;

                        if (catInGrid != null && catInGrid.Id == preselectedCategories[0].Id)
                        {
                            item.Selected = true;
                            selectCategoryForm.dataGrid.CurrentCell = item.Cells[Category_FieldName];
                            ProceedFormMultiConfigurationController(selectCategoryForm.dataGrid, true);
                            break;
                        }


                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Gathers candidates with the exclusion list, the CheckElementCategory handler and the id
        /// filter, filters them again by categoryIds with the message on, then hands them to
        /// PropmtToSelectCategory.
        /// </summary>
        public bool PromptSelectCategory()
        {

            Dictionary<string, Category> categories = CategoryUtils.ChooseCategory(_document, excludedCategoryIds, CheckElementCategory, categoryIds);
            if (categories != null  && categoryIds != null && categoryIds.Count > 0)
            {

                string missingCategories = string.Empty;
                // The collected missing-name text is not used further here; the message inside the
                // filter is what the user sees.
                categories = CheckAndFilterCategoriesWithGivenCategoryList(categories, ref missingCategories, true);
            }

            return PropmtToSelectCategory(categories);
        }

        /// <summary>
        /// Shows the given categories in a single grid with a checkbox column and stores the ticked
        /// ones in selectedCategories. It returns true when at least one was taken; a null or empty
        /// dictionary returns false without showing a dialog.
        /// </summary>
        public bool PropmtToSelectCategory(Dictionary<string, Category> categories)
        {

            selectedCategories = new List<Category>();

           
            if (categories != null && categories.Count > 0)
            {
                 
                // Unlike the static prompt, the result comes from the Selection checkboxes, not
                // from the highlighted rows.
                DataTable table = new DataTable();
                table.Columns.Add(CategoryElement_FieldName, typeof(Category));
                table.Columns.Add(Selection_FieldName, typeof(bool));
                table.Columns.Add(Category_FieldName);

                foreach (KeyValuePair<string, Category> pair in categories)
                {

                  
                    table.Rows.Add(pair.Value, false, pair.Key);


                }

                table.DefaultView.Sort = Category_FieldName;

                System.GC.Collect();

                string captionToShow = Tallenex.Mui.Localization.GetString("globalCaptionSelectCategories");

                if (caption != null)
                {
                    captionToShow = caption;
                }


                string s_category = Tallenex.Mui.Localization.GetString("globalCaptionCategory");

                bool isShown = Tallenex.Gui.Forms.Progress.IsShown;

                Tallenex.Gui.Forms.Progress.Hide();


                FenveRex.Extentions.Common.Forms.FormShowData selectCategoryForm =
                    new FenveRex.Extentions.Common.Forms.FormShowData(
                        table.DefaultView
                        , captionToShow
                        , System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect,
                          new bool[] { false, true, true }
                        , new int[] { 10, 50, 300 } 
                        , new string[] { CategoryElement_FieldName, " ", s_category }
                      
                    );

                selectCategoryForm.dataGrid.MultiSelect = multiSelect;

                // Handlers and column setup match the grouping prompt, so clicking, spacebar and
                // type-ahead behave the same in both dialogs.
                if (preselectedCategories != null)
                {
                    selectCategoryForm.ShowDataAfterShown += SetFormData;
                }

                selectCategoryForm.dataGrid.CurrentCellDirtyStateChanged += dataGrid_CurrentCellDirtyStateChanged;

                selectCategoryForm.dataGrid.MouseUp += dataGrid_MouseUp; ;

                // FormWidth applies only when no saved-configuration combo is added below.
                selectCategoryForm.Width = FormWidth;

                if (!multiSelect)
                {
                    if (caption == null)
                    {
                        selectCategoryForm.Text = Tallenex.Mui.Localization.GetString("SelectCategoryForm");
                    }
                    selectCategoryForm._msg.Visible = false;

                    selectCategoryForm.dataGrid.SelectionChanged += dataGrid_SelectionChanged;
                }

                SetFormFields(ref selectCategoryForm);

             
                try
                {
                    selectCategoryForm.dataGrid.KeyPress -= new KeyPressEventHandler(selectCategoryForm.dataGrid_KeyPress);
                }
                catch { }

                try
                {
                    selectCategoryForm.dataGrid.KeyPress += new KeyPressEventHandler(dataGrid_KeyPress);
                }
                catch { }

                if (FormMultiConfigurationController != null)
                {

                    this.SavedConfiguration = new ComboBox();
                    this.SavedConfiguration.Dock = DockStyle.Fill;
                    this.SavedConfiguration.FormattingEnabled = true;
                    this.SavedConfiguration.Location = new System.Drawing.Point(0, 0);
                    this.SavedConfiguration.Name = "comboBoxSavedConfiguration";
                    this.SavedConfiguration.Size = new System.Drawing.Size(300, 23);
                    this.SavedConfiguration.TabIndex = 0;
                    this.SavedConfiguration.Anchor = ((AnchorStyles)(AnchorStyles.Left | AnchorStyles.Bottom));
                    this.SavedConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;


                    selectCategoryForm.tableLayoutPanelContainer.Controls.Add(this.SavedConfiguration, 1, 0);
                    selectCategoryForm.Width = 475;

                    // Without a preselection the combo is filled for the first row before the
                    // dialog opens; with one, SetFormData fills it after the rows are ticked.
                    if (preselectedCategories == null)
                    {
                        ProceedFormMultiConfigurationController(selectCategoryForm.dataGrid, true);
                    }
                }




                DialogResult res = selectCategoryForm.ShowDialog(new FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.RevitOwnerWindowHandler());

                if (isShown)
                    Tallenex.Gui.Forms.Progress.Show(false);


                Category selectedCat = null;
                if (res == DialogResult.OK)
                {

                    List<DataGridViewRow> rows = NordeMex.Utilities.DgvUtils.GetDataGridViewRows(selectCategoryForm.dataGrid);

                    // Each row's Selection value is cast to bool, as in the grouping prompt.
                    var checkedRows = rows.Select(item => new { item, isSelected = (bool)item.Cells[Selection_FieldName].Value })
                                 .Where(a => a.isSelected == true).Select(a => a.item);


                    if (checkedRows != null)
                    {

                        foreach (DataGridViewRow checkedRow in checkedRows)
                        {

                            try
                            {
                                // In multi mode ticked categories are added once per Id; in single
                                // mode the first ticked row ends the method with true.
                                if (multiSelect)
                                {
                                    selectedCat = checkedRow.Cells[CategoryElement_FieldName].Value as Category;

                                    if (!selectedCategories.Any(x => x.Id == selectedCat.Id))
                                    {
                                        selectedCategories.Add(selectedCat);
                                    }

                                }
                                else
                                {

                                    selectedCat = checkedRow.Cells[CategoryElement_FieldName].Value as Category;
                                    selectedCategories.Add(selectedCat);

                                    return true;
                                }



                            }
                            catch
                            {
                            }
                        }
                    }

                }
            }

            // True exactly when at least one ticked category was taken.
            if (selectedCategories.Count > 0)
            {


                return true;
            }

            return false;


        }





        /// <summary>
        /// Keeps only the categories whose Id is in categoryIds and returns them. When none match,
        /// it returns an empty dictionary and sets missingCategories to a line per requested id,
        /// for example " - " plus the label and a newline; the message box is shown only when
        /// showMessage is true. Without ids or candidates the input comes back unchanged.
        /// </summary>
        private Dictionary<string, Category> CheckAndFilterCategoriesWithGivenCategoryList(Dictionary<string, Category> categories, ref string missingCategories, bool showMessage = true)
        {
            if (categories != null && categories.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                Dictionary<string, Category> fileteredCategories = new Dictionary<string, Category>();

                foreach (var item in categories)
                {
                    if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        fileteredCategories.Add(item.Key, item.Value);

                    }
                }

                if (fileteredCategories != null && fileteredCategories.Count > 0)
                {
                    // The caller's dictionary is emptied before the local reference switches to
                    // the filtered one, so the caller must use the returned dictionary.
                    categories.Clear();
                    categories = fileteredCategories;

                }
                else
                {

                     // The output is reset before it is built, so text the caller passed in is
                     // discarded.
                     missingCategories = string.Empty;
                    foreach (int id in categoryIds)
                    {
                        BuiltInCategory b = (BuiltInCategory)id;

                        string bCatname = FenveRex.Extentions.Utilities.Utilities.GetLabelFor(_document, b);

                        missingCategories = missingCategories + " - " + bCatname + "\n";
                    }

                    if (showMessage)
                    {
                        MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageMissingCategories"), missingCategories),
                            Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    categories.Clear();
                }
            }
            return categories;
        }

        /// <summary>
        /// Same filtering as the string overload, but also records each matched id in
        /// _foundCategoriesIds and removes it from missingCategoriesIds. Ids absent from this group
        /// are appended to the list only when no group has found them yet, so several calls share
        /// one running list.
        /// </summary>
        private Dictionary<string, Category> CheckAndFilterCategoriesWithGivenCategoryList(Dictionary<string, Category> categories, ref List<int> missingCategoriesIds)
        {
            if (categories != null && categories.Count > 0 && categoryIds != null && categoryIds.Count > 0)
            {
                Dictionary<string, Category> fileteredCategories = new Dictionary<string, Category>();

                foreach (var item in categories)
                {
                    if (item.Value != null && item.Value.Id != null && categoryIds.Contains(item.Value.Id.IntegerValue))
                    {
                        fileteredCategories.Add(item.Key, item.Value);
                        if (_foundCategoriesIds == null)
                        {
                            _foundCategoriesIds = new HashSet<int>();
                        }
                        // Found ids are kept in a set, so a category that appears in more than one
                        // group is recorded once.
                        if (!_foundCategoriesIds.Contains(item.Value.Id.IntegerValue))
                        {
                            _foundCategoriesIds.Add(item.Value.Id.IntegerValue);
                        }

                        if (missingCategoriesIds != null)
                        {
                            // An id listed as missing by an earlier group is taken back out once
                            // this group contains it.
                            if (missingCategoriesIds.Contains(item.Value.Id.IntegerValue))
                            {
                                missingCategoriesIds.Remove(item.Value.Id.IntegerValue);
                            }
                        }

                    }
                     
                }

                if (fileteredCategories != null && fileteredCategories.Count > 0)
                {
                    categories.Clear();
                    categories = fileteredCategories;

                }
                else
                {
                   
                    // A null list is replaced by a new one, which reaches the caller through the
                    // ref parameter.
                    if (missingCategoriesIds == null)
                    {
                        missingCategoriesIds = new List<int>();
                    }
                    foreach (int id in categoryIds)
                    {
                        // An id is added as missing only when no group has found it so far, and
                        // only once.
                        if (_foundCategoriesIds == null || _foundCategoriesIds != null && !_foundCategoriesIds.Contains(id))
                        {
                            if (!missingCategoriesIds.Contains(id))
                            {
                                missingCategoriesIds.Add(id);
                            }
                        }
                    }
                    
                  
                    categories.Clear();
                }
            }
            return categories;
        }

        /// <summary>
        /// Handles keys on the category grids. The spacebar toggles the current row's tick, after
        /// SetMultiSelection has cleared the others in single mode. A letter or digit jumps to the
        /// next visible row whose name starts with that character, wrapping to the top. Errors are
        /// logged.
        /// </summary>
        private void dataGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {

                var dgv = sender as DataGridView;


                if (e.KeyChar == ' ')
                {

                    // Passing false clears every tick in single mode without setting a new one, so
                    // the toggle below always leaves exactly the current row ticked; in multi mode
                    // it only toggles.
                    SetMultiSelection(sender, false);

                    try
                    {
                        dgv.CurrentRow.Cells[Selection_FieldName].Value = !(bool)dgv.CurrentRow.Cells[Selection_FieldName].Value;
                    }
                    catch { }

                }


                // Space is character 32 and '0' is 48, so the spacebar never reaches the search;
                // digits, letters and higher characters do.
                if (e.KeyChar >= '0')
                {
                    DataGridViewColumn selCol = dgv.Columns[Category_FieldName];

                    string colName = selCol.Name;


                    // The search runs only while the name column is read-only, which SetFormFields
                    // ensures.
                    if (selCol.ReadOnly)
                    {
                        // Key and first letter of each name are both upper-cased, so the match
                        // ignores case.
                        char s_Key = e.KeyChar.ToString().ToUpper()[0];


                        int rowSelectedIndex = dgv.SelectedCells[0].RowIndex;
                        int rowCount = dgv.RowCount;

                        // The search starts just below the highlighted row. For example, with
                        // Doors, Floors and Furniture and Floors current, pressing f jumps to
                        // Furniture; pressing f again finds nothing further down, and the second
                        // loop wraps to Floors.
                        for (int iRow = rowSelectedIndex + 1; iRow < rowCount; iRow++)
                        {
                            if (dgv.Rows[iRow].Visible)
                            {
                                string cellString = dgv.Rows[iRow].Cells[colName].Value.ToString().ToUpper();
                                char keyChar = cellString[0];

                                if (keyChar == s_Key)
                                {
                                    dgv.CurrentCell = dgv.Rows[iRow].Cells[colName];

                                    SetMultiSelection(sender, (!this.multiSelect));

                                    return;
                                }
                            }
                        }
                        // The wrap-around scan starts at row 0, so if only the current row starts
                        // with the letter, it becomes current again.
                        for (int iRow = 0; iRow < rowCount; iRow++)
                        {
                            if (dgv.Rows[iRow].Visible)
                            {
                                string cellString = dgv.Rows[iRow].Cells[colName].Value.ToString().ToUpper();
                                char keyChar = cellString[0];

                                if (keyChar == s_Key)
                                {


                                    dgv.CurrentCell = dgv.Rows[iRow].Cells[colName];
                                    // In single mode the tick moves to the row just jumped to; in
                                    // multi mode the ticks stay as they are.
                                    SetMultiSelection(sender, (!this.multiSelect));

                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception irr)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" dataGrid_KeyPress(object sender, KeyPressEventArgs e) ", irr);

            }

        }

    }
}
