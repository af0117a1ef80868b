/*
 * Adds editing commands to the element browser's controller: changing a material-type parameter,
 * switching or replacing the family type of selected instances, allowing or disallowing wall end
 * joins, and writing flip, orientation or swing-direction values into a text parameter. Most
 * commands read the current selection from _elementBrowser, ask the user for a choice in a picker
 * form, change the elements inside a Revit transaction and then refresh the browser grid. Each
 * menu click handler passes its ...Task counterpart to TaskExecutor.ExecuteTaskModalOrModless.
 * Transactions are opened either through TransactionUtilities when the document is not yet
 * modifiable, or through the StartTransactionForModeless / CommitModelessTransaction pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NordeMex.ElementExtentions;
using Autodesk.Revit.DB;
using System.Linq;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common.Interfaces;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        #region Change Hosted Elements Material

        /// <summary>
        /// Returns true only when the element's parameter for the first selected browser column is
        /// writable, stores an ElementId and is typed as Material. A null element, or any other
        /// parameter, gives false. The lookup can return either an instance parameter or a type
        /// parameter, so a type parameter also qualifies.
        /// </summary>
        private bool Check4Material (Element oElement)
        {
            if (oElement != null)
            {
                bool isInstance = false;
                // Only the first selected column is considered, so at least one column must be
                // selected in the browser.
                var parameter = ParameterUtils.GetParameter_InstanceOrType (oElement, _elementBrowser.GetSelectedColumns () [ 0 ].Name, ref isInstance);
                if (parameter != null && !parameter.IsReadOnly && parameter.StorageType == StorageType.ElementId && parameter.Definition.ParameterType == ParameterType.Material)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Lets the user pick a material for the parameter named by the grid column and writes it
        /// to every element in elementsToChange. Returns the chosen material's name, or an empty
        /// string when the parameter does not qualify, the dialog is cancelled or no row is picked.
        /// No transaction is opened here, so the document must already be modifiable when the Set
        /// calls run.
        /// </summary>
        private string ChangeMaterial (Element element, System.Windows.Forms.DataGridViewColumn dataGridViewColumn, List<Element> elementsToChange)
        {
            string newMaterialName = string.Empty;

            bool isInstance = false;
            var parameter = ParameterUtils.GetParameter_InstanceOrType (element, dataGridViewColumn.Name, ref isInstance);
            if (parameter != null && !parameter.IsReadOnly && parameter.StorageType == StorageType.ElementId)
            {
                var existingMaterialElement = CollectorUtils.GetElement (element.Document, parameter.AsElementId ());
                // The picker is offered in two cases. Either the current value points to an
                // element in the Materials category, or the parameter is Material-typed and can
                // also be found on the element by its definition. The second case covers a value
                // that resolves to no element, where existingMaterialElement is null.
                if ((existingMaterialElement != null && existingMaterialElement.Category != null && existingMaterialElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Materials)
                    || (parameter.Definition.ParameterType == ParameterType.Material && ParameterUtils.GetParameter (element, parameter.Definition) != null))
                {
                    // existingMaterialElement decides which category is listed. When it is null,
                    // the list falls back to all elements of the Materials category.
                    DataTable dataTable = PrepareDataTAbleForChangeMaterial (element, existingMaterialElement);

                    FenveRex.Extentions.Common.Forms.FormShowData form = new FenveRex.Extentions.Common.Forms.FormShowData (dataTable.DefaultView, "Change Material", System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect, new[] { true, false, }, new[] { 300 }, new[] { "Material", "", }, 0) { Width = 300 };
                    // Double-click is enabled and multi-select is turned off, so the dialog
                    // returns at most one chosen row.
                    form.EnableDoubleClick ();
                    form.dataGrid.MultiSelect = false;
                    if (form.ShowDialog () == System.Windows.Forms.DialogResult.OK)
                    {
                        var dataGridSelectedRows = form.dataGrid.SelectedRows;

                        ElementId newElementId = null;
                        // Only the first selected row is read. Its "CategoryId" cell holds the
                        // material ElementId written by PrepareDataTAbleForChangeMaterial.
                        foreach (System.Windows.Forms.DataGridViewRow sRow in dataGridSelectedRows)
                        {
                            newElementId = (ElementId) sRow.Cells[ "CategoryId" ].Value;
                            break;
                        }

                        if (newElementId != null)
                        {
                            var newMaterialElement = CollectorUtils.GetElement (element.Document, newElementId);
                            if (newMaterialElement != null)
                            {
                                // The parameter is looked up again on each target element by
                                // column name. A failing Set is swallowed, so one element cannot
                                // stop the rest. When the parameter found is a type parameter,
                                // setting it changes the type and with it every instance of that
                                // type.
                                foreach (var elem in elementsToChange)
                                {
                                    try
                                    {
                                        isInstance = false;
                                        parameter = ParameterUtils.GetParameter_InstanceOrType (elem, dataGridViewColumn.Name, ref isInstance);
                                        if (parameter != null)
                                        {
                                            parameter.Set (newElementId);
                                        }
                                    }
                                    catch { }
                                }
                                // The returned name is set once the loop ends, whether or not each
                                // individual Set succeeded.
                                newMaterialName = newMaterialElement.Name;
                            }
                        }
                    }
                }
            }
            return newMaterialName;
        }
        /// <summary>
        /// Builds the picker rows: the name and ElementId of every non-type element in the same
        /// category as elMaterial, or in OST_Materials when elMaterial or its category is null. The
        /// columns are named CategoryName and CategoryId, although they hold material names and
        /// ids. ChangeMaterial reads the id back from "CategoryId", so renaming one side breaks the
        /// other.
        /// </summary>
        private static DataTable PrepareDataTAbleForChangeMaterial (Element element, Element elMaterial)
        {
            var fec = new FilteredElementCollector (element.Document);
            var elementsMaterials = new List<Element> ();
            if (elMaterial != null && elMaterial.Category != null)
            {
                elementsMaterials = fec.OfCategoryId (elMaterial.Category.Id).WhereElementIsNotElementType ().ToElements () as List<Element>;
            }
            else
            {
                elementsMaterials = fec.OfCategory (BuiltInCategory.OST_Materials).WhereElementIsNotElementType ().ToElements () as List<Element>;
            }

            DataTable dataTable = new DataTable ();
            dataTable.Columns.Add ("CategoryName", typeof (string));
            dataTable.Columns.Add ("CategoryId", typeof (ElementId));

            foreach (Element elem in elementsMaterials)
            {
                dataTable.Rows.Add (elem.Name, elem.Id);
            }

            // The sort is applied to the DefaultView that the form is bound to, so rows appear
            // alphabetically, e.g. "Brick", "Concrete", "Glass".
            dataTable.DefaultView.Sort = "CategoryName";
            return dataTable;
        }
        #endregion
        /// <summary>
        /// Returns true only when every element is a FamilyInstance that accepts a type change and
        /// all of them belong to one family, which is returned in fam. For example, two instances
        /// of the same door family give true and that family, while adding a window instance gives
        /// false. An empty list returns true with fam left null, which ChangeFamilyTypeEPP treats
        /// as not available.
        /// </summary>
        public bool CheckIfChangeTypeIsAvailable (List<Element> selectedElements, out Autodesk.Revit.DB.Family fam)
        {
            fam = null;
            foreach (var el in selectedElements)
            {
                if (el is FamilyInstance)
                {
                    FamilyInstance famInst = el as FamilyInstance;
                    if (!famInst.CanHaveTypeAssigned ())
                        return false;
                    // The first instance fixes the reference family. Every later instance is
                    // compared with it by family Id.
                    if (fam == null)
                    {
                        fam = famInst.Symbol.Family;
                    }
                    else if (fam.Id == ((FamilyInstance) el).Symbol.Family.Id)
                    {
                        continue;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Runs the same checks without the single-family rule. It returns true when every element
        /// is a FamilyInstance that CanHaveTypeAssigned, and also for an empty list.
        /// ReplaceFamilyType uses this form and gives its picker the category of the first element
        /// instead of a family.
        /// </summary>
        public bool CheckIfChangeTypeIsAvailable (List<Element> selectedElements)
        {
            foreach (var el in selectedElements)
            {
                if (el is FamilyInstance)
                {
                    FamilyInstance famInst = el as FamilyInstance;
                    if (!famInst.CanHaveTypeAssigned ())
                        return false;
                }
                else
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Offers the types of the one family shared by the selected instances and switches every
        /// selected instance to the picked type. The change runs in a transaction started here
        /// unless the document is already modifiable. When this method started it, any exception
        /// rolls the transaction back, so none of the changes remain. The browser is refreshed only
        /// when at least one instance was reassigned.
        /// </summary>
        private void ChangeFamilyTypeEPP ()
        {
            List<Element> selectedElements = _elementBrowser.GetSelectedElements ();
            Autodesk.Revit.DB.Family fam = null;
            if (!CheckIfChangeTypeIsAvailable (selectedElements, out fam) || fam == null)
            {
                return;
            }

            DataTable dataTable = new DataTable ();
            dataTable.Columns.Add ("FamilySymbolName", typeof (string));
            dataTable.Columns.Add ("FamilySymbolId", typeof (ElementId));

            // One row per symbol of the family: its name for display and its ElementId, read back
            // from "FamilySymbolId".
            foreach (FamilySymbol symbol in fam.Symbols)
            {
                dataTable.Rows.Add (symbol.Name, symbol.Id);
            }

            dataTable.DefaultView.Sort = "FamilySymbolName";

            FenveRex.Extentions.Common.Forms.FormShowData formShowData = new FenveRex.Extentions.Common.Forms.FormShowData (dataTable.DefaultView, "Change Family Type", System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect, new[] { true, false, }, new[] { 300 }, new[] { "Family Type", "", }, 0);
            formShowData.EnableDoubleClick ();
            formShowData.dataGrid.MultiSelect = false;
            if (formShowData.ShowDialog () == System.Windows.Forms.DialogResult.OK)
            {
                var dataGridSelectedRows = formShowData.dataGrid.SelectedRows;

                ElementId newSybolId = null;
                // Only the first selected row is used, since multi-select is off.
                foreach (System.Windows.Forms.DataGridViewRow sRow in dataGridSelectedRows)
                {
                    newSybolId = (ElementId) sRow.Cells[ "FamilySymbolId" ].Value;
                    break;
                }

                bool tapeReplaces = false;
                if (newSybolId != null)
                {
                    Transaction tran = null;
                    var currentForm = _elementBrowser.FindForm ();
                    // The browser's dialogs, modal or not, run outside the command's transactions:
                    // one is started here unless the document already has one open.
                    if (!_document.IsModifiable)
                    {
                        tran = TransactionUtilities.Start (_document, currentForm.Text);
                    }
                    try
                    {
                        foreach (var el in selectedElements)
                        {
                            // Instances that already have the chosen type are skipped. Picking the
                            // current type therefore leaves tapeReplaces false, and the heavy
                            // refresh is not run.
                            if (el is FamilyInstance && ((FamilyInstance) el).Symbol.Id != newSybolId)
                            {
                                el.ChangeTypeId (newSybolId);
                                tapeReplaces = true;
                            }
                        }

                        if (tran != null)
                        {
                            TransactionUtilities.Commit (tran);
                        }
                    }
                    catch
                    {
                        if (tran != null)
                        {
                            TransactionUtilities.RollBack (tran);
                        }
                    }
                }

                if (tapeReplaces)
                {
                    _elementBrowser.RefreshDataHEAVY (false, false);
                }
            }
        }


        /// <summary>
        /// Passes menuItemReplaceType_ClickTask, wrapped in a lambda, to
        /// TaskExecutor.ExecuteTaskModalOrModless. Each other ..._Click handler below follows the
        /// same pattern with its own ..._ClickTask.
        /// </summary>
        private void menuItemReplaceType_Click (object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless (() => { menuItemReplaceType_ClickTask (sender, e); });
        }
        private void menuItemReplaceType_ClickTask (object sender, System.EventArgs e)
        {
            ReplaceFamilyType ();
        }

        private void menuItemChangeType_Click (object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless (() => { menuItemChangeType_ClickTask (sender, e); });
        }
        private void menuItemChangeType_ClickTask (object sender, System.EventArgs e)
        {
            ChangeFamilyTypeEPP ();
        }

        /// <summary>
        /// Captures the named parameters of fi that ParameterInformation.IsValidParameterForCopying
        /// accepts. A name that does not resolve, or is rejected, produces no entry, so the list
        /// can be shorter than neededParameters.
        /// </summary>
        private List<ParameterInformation> SaveParameters (FamilyInstance fi, List<string> neededParameters)
        {
            List<ParameterInformation> parameters = new List<ParameterInformation> ();
            Parameter parameter = null;
            ParameterInformation pi = null;

            foreach (var pName in neededParameters)
            {
                parameter = ParameterUtils.GetParameter (fi, pName);
                if (ParameterInformation.IsValidParameterForCopying (parameter))
                {
                    pi = new ParameterInformation (parameter);
                    parameters.Add (pi);
                }
            }

            return parameters;
        }
        /// <summary>
        /// Writes each captured value back onto fi by name. An exception on one parameter is
        /// swallowed, so the remaining ones are still restored.
        /// </summary>
        public void RestoreParameters (FamilyInstance fi, List<ParameterInformation> parameters)
        {
            foreach (var pName in parameters)
            {
                try
                {
                    pName.RestoreParameterByName (fi);
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Replaces the type of the selected family instances with one picked in
        /// CategoryBrowserForm, and carries the values of the browser's selected columns across the
        /// change. A transaction is started only when the document is not already modifiable. It is
        /// committed only if at least one element changed. The finally block rolls back any
        /// transaction still in the Started state, including after the early return or a logged
        /// exception.
        /// </summary>
        private void ReplaceFamilyType ()
        {
            Transaction tran = null;
            try
            {
                // A failure while starting the transaction is ignored, and the work continues with
                // tran null.
                try
                {
                    var currentForm = _elementBrowser.FindForm ();
                    if (!_document.IsModifiable)
                    {
                        tran = TransactionUtilities.Start (_document, currentForm.Text);
                    }
                }
                catch
                {
                }

                var selectedElements = _elementBrowser.GetSelectedElements ();
                var selectedColSName = _elementBrowser.GetSelectedColumnsNames ();

                if (selectedElements.Count > 0)
                {
                    if (!CheckIfChangeTypeIsAvailable (selectedElements))
                        return;
                    // The picker is set up for the category of the first selected element and
                    // receives the whole selection. The keep-dimensions checkbox and the
                    // edit-family button are hidden, and the OK and Close buttons are shown.
                    FenveRex.Extentions.Forms.CategoryBrowserForm form = new FenveRex.Extentions.Forms.CategoryBrowserForm (null);
                    form.ShowKeepOldDimensionsCheckBox (false);
                    form.buttonEditFamilySetVisible (false);
                    form.buttonCloseVisible (true);
                    form.buttonOkVisible (true);
                    form.InitializeForTypeChange (_uiApp, selectedElements[ 0 ].Category.Id, selectedElements);
                    form.Text = Tallenex.Mui.Localization.GetString ("menuItemReplaceElement");
                    // Nothing is changed unless the user confirms and the form reports a selected
                    // type id.
                    if (form.ShowDialog () == System.Windows.Forms.DialogResult.OK && form.SelectedElementId != null)
                    {
                        List<ParameterInformation> paramsList = null;
                        bool changedElements = false;
                        foreach (var existingElement in selectedElements)
                        {
                            // The progress window is opened on the first pass through the loop and
                            // reused for the remaining elements.
                            if (!Tallenex.Gui.Forms.Progress.IsShown)
                            {
                                Tallenex.Gui.Forms.Progress.Show (Tallenex.Mui.Localization.GetString ("globalCaptionProceedingData"), true);
                            }
                            // An element is left untouched when the picked id is not a valid type
                            // for it, or when it already has that type.
                            if (existingElement.IsValidType (form.SelectedElementId))
                            {
                                if (((FamilyInstance) existingElement).Symbol.Id != form.SelectedElementId)
                                {
                                    // The order matters: values are captured before ChangeTypeId
                                    // and written back after it. For example, a "Mark" column
                                    // holding "D-12" is reapplied to the instance once its type
                                    // has changed.
                                    paramsList = SaveParameters ((FamilyInstance) existingElement, selectedColSName);
                                    existingElement.ChangeTypeId (form.SelectedElementId);
                                    RestoreParameters ((FamilyInstance) existingElement, paramsList);
                                    changedElements = true;
                                }
                            }
                        }

                        if (Tallenex.Gui.Forms.Progress.IsShown)
                        {
                            Tallenex.Gui.Forms.Progress.Hide ();
                        }

                        // When no element changed, the transaction is not committed here, and the
                        // finally block rolls it back.
                        if (changedElements)
                        {
                            if (tran != null)
                            {
                                TransactionUtilities.Commit (tran);
                            }

                            // The light refresh runs after the commit, so the grid reads the
                            // committed values.
                            _elementBrowser.RefreshDataLIGHT ("", null, true, false, false);
                            if (Tallenex.Gui.Forms.Progress.IsShown)
                            {
                                Tallenex.Gui.Forms.Progress.Hide ();
                            }
                        }
                        else
                        {
                            if (Tallenex.Gui.Forms.Progress.IsShown)
                            {
                                Tallenex.Gui.Forms.Progress.Hide ();
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                DebugUtils.WriteLine (" ReplaceFamilyType()  ", exc);
            }
            finally
            {
                if (tran != null && TransactionUtilities.GetStatus (tran) == TransactionStatus.Started)
                {
                    TransactionUtilities.RollBack (tran);
                }
            }
        }

        /// <summary>
        /// Returns the selected elements that are walls, in selection order, and skips every other
        /// element.
        /// </summary>
        public List<Wall> GetSelectwedWalls ()
        {
            var selectedElements = _elementBrowser.GetSelectedElements ();
            var selWalls = new List<Wall> ();
            foreach (var e in selectedElements)
            {
                if (e is Wall)
                {
                    var w = e as Wall;
                    if (w != null)
                    {
                        selWalls.Add (w);
                    }
                }
            }
            return selWalls;
        }
        public void menuItemAllowWallJoinsAtEnd_Click (object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless (() => { menuItemAllowWallJoinsAtEnd_ClickTask (sender, e); });
        }
        /// <summary>
        /// Allows joins at both ends of each selected wall, with end 0 and end 1 being the start
        /// and end of the wall's location curve. All walls are handled inside one transaction named
        /// by the localized menu text. Non-wall elements in the selection are skipped.
        /// </summary>
        public void menuItemAllowWallJoinsAtEnd_ClickTask (object sender, System.EventArgs e)
        {
            var selectedElements = _elementBrowser.GetSelectedElements ();
            StartTransactionForModeless (Tallenex.Mui.Localization.GetString ("menuItemAllowWallJoinsAtEnd"));
            foreach (var elem in selectedElements)
            {
                if (elem is Wall)
                {
                    Autodesk.Revit.DB.WallUtils.AllowWallJoinAtEnd (elem as Wall, 0);
                    Autodesk.Revit.DB.WallUtils.AllowWallJoinAtEnd (elem as Wall, 1);
                }
            }
            // Closes the transaction opened by StartTransactionForModeless above, so the two calls
            // must stay paired.
            CommitModelessTransaction (false);
        }
        public void menuItemDisallowWallJoinsAtEnd_Click (object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless (() => { menuItemDisallowWallJoinsAtEnd_ClickTask (sender, e); });
        }
        /// <summary>
        /// Mirrors the allow command: joins are disallowed at end 0 and end 1 of each selected
        /// wall, in one transaction, and non-wall elements are skipped.
        /// </summary>
        public void menuItemDisallowWallJoinsAtEnd_ClickTask (object sender, System.EventArgs e)
        {
            var selectedElements = _elementBrowser.GetSelectedElements ();
            StartTransactionForModeless (Tallenex.Mui.Localization.GetString ("menuItemDisallowWallJoinsAtEnd"));
            foreach (var elem in selectedElements)
            {
                if (elem is Wall)
                {
                    Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd (elem as Wall, 0);
                    Autodesk.Revit.DB.WallUtils.DisallowWallJoinAtEnd (elem as Wall, 1);
                }
            }
            CommitModelessTransaction (false);
        }

        private void menuItemWriteHandFlipOrientation_Click (object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless (() => { menuItemWriteHandFlipOrientation_ClickTask (sender, e); });
        }
        /// <summary>
        /// Writes a flipped/mirrored state for instances of a category into a text parameter.
        /// CopyHostElementMarkGetDataFromDataGridREFACTORED fills in the category, the target
        /// parameter, the elements, and whether the parameter still has to be chosen. When it
        /// returns false, nothing is done. The transaction is committed in the finally block, also
        /// after a swallowed exception, and exceptions outside that block are only logged.
        /// </summary>
        private void menuItemWriteHandFlipOrientation_ClickTask (object sender, System.EventArgs e)
        {
            try
            {
                string currentParameter = null;
                List<Element> selectedElements = null;
                System.Windows.Forms.DataGridView bidInstance = _elementBrowser.bidBrowser.DataGridView;
                bool isSelectedParameter = false;
                Autodesk.Revit.DB.Category selectedCategory = null;

                if (
                    FenveRex.Extentions
                        .Common
                        .Controls
                        .Modify2MenuCommands
                        .CopyHostElementMarkCommand
                        .CopyHostElementMarkGetDataFromDataGridREFACTORED
                        (
                            out isSelectedParameter,
                            ref selectedCategory,
                            ref currentParameter,
                            ref selectedElements,
                            ref bidInstance,
                            _uiApp.ActiveUIDocument.Document,
                            StorageType.String
                        )
                    )
                {
                    try
                    {
                        StartTransactionForModeless (Tallenex.Mui.Localization.GetString ("menuItemWriteHandFlipOrientation"));
                        //  Indicate if param is selected or enter new one - Get from user
                        if (isSelectedParameter)
                        {
                            // The text parameter returned for the category replaces
                            // currentParameter. A blank result ends the command without writing.
                            currentParameter = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter
                                .GetParameter (
                                    _uiApp.ActiveUIDocument.Document,
                                    selectedCategory,
                                    "",
                                    ParameterType.Text,
                                    "",
                                    0,
                                    0,
                                    false
                                    , false
                                );
                        }

                        if (!string.IsNullOrWhiteSpace (currentParameter))
                        {
                            // A single selected element is taken to mean the whole category. The
                            // list is widened to every element of that category held by the
                            // browser, e.g. one selected door becomes all doors in the grid.
                            if (selectedElements.Count == 1)
                            {
                                selectedElements = _elementBrowser.GetAllElementsAsElementsForCategory (selectedCategory.Id.IntegerValue);
                            }

                            bool isFormVisible = false;
                            // Write receives two localized captions, one for the
                            // not-flipped/mirrored state and one for the flipped/mirrored state,
                            // plus the menu text. The parameter is added to the browser's lists,
                            // selected and refreshed only when Write reports success.
                            if (
                                FenveRex.Extentions.Common
                                    .Controls
                                    .SwingDirection
                                    .SwingDirection
                                    .Write (
                                        _uiApp.ActiveUIDocument.Document,
                                        selectedCategory,
                                        currentParameter,
                                        ref selectedElements,
                                        Tallenex.Mui
                                        .Localization
                                        .GetString ("globalCaptionNotFlippedMirrored"),
                                        Tallenex.Mui
                                        .Localization
                                        .GetString ("globalCaptionFlippedMirrored"),
                                        true,
                                        menuItemWriteHandFlipOrientation.Text,
                                        true,
                                        isFormVisible
                                    )
                                )
                            {
                                _elementBrowser.AddToAllParametersIfNeeded (currentParameter, selectedElements);
                                _elementBrowser.AddToSelectedParameters (currentParameter);

                                _elementBrowser.RefreshDataLIGHT (currentParameter, null, true, true, false);
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        CommitModelessTransaction (false);
                    }
                }
            }
            catch (Exception exc)
            {
                DebugUtils.WriteLine (" aaaa  ", exc);
            }

        }


        private void menuItemCalculateOrientation_Click (object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless (() => { menuItemCalculateOrientation_ClickTask (sender, e); });
        }
        /// <summary>
        /// Follows the same flow as the flip command, but stores each element's orientation in the
        /// chosen text parameter through OrientationServices.SaveElementOrientation. No success
        /// result is checked before the browser's parameter lists are updated and the grid is
        /// refreshed.
        /// </summary>
        private void menuItemCalculateOrientation_ClickTask (object sender, System.EventArgs e)
        {
            string currentParameter = null;
            List<Element> selectedElements = null;
            System.Windows.Forms.DataGridView bidInstance = _elementBrowser.bidBrowser.DataGridView;
            bool isSelectedParameter = false;
            Autodesk.Revit.DB.Category selectedCategory = null;

            if (
                FenveRex.Extentions
                    .Common
                    .Controls
                    .Modify2MenuCommands
                    .CopyHostElementMarkCommand
                    .CopyHostElementMarkGetDataFromDataGridREFACTORED
                    (
                        out isSelectedParameter,
                        ref selectedCategory,
                        ref currentParameter,
                        ref selectedElements,
                        ref bidInstance,
                        _uiApp.ActiveUIDocument.Document,
                        StorageType.String
                    )
                )
            {
                try
                {
                    StartTransactionForModeless (Tallenex.Mui.Localization.GetString ("menuItemCalculateOrientation"));
                    //  Indicate if param is selected or enter new one - Get from user
                    if (isSelectedParameter)
                    {
                        currentParameter = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter
                            .GetParameter (
                                _uiApp.ActiveUIDocument.Document,
                                selectedCategory,
                                "",
                                ParameterType.Text,
                                "",
                                0,
                                0,
                                false
                                , false
                            );
                    }

                    if (!string.IsNullOrWhiteSpace (currentParameter))
                    {
                        // As in the flip command, a single selected element widens the list to all
                        // of that category's elements in the browser.
                        if (selectedElements.Count == 1)
                        {
                            selectedElements = _elementBrowser.GetAllElementsAsElementsForCategory (selectedCategory.Id.IntegerValue);
                        }

                        foreach (var ee in selectedElements)
                        {
                            // One call per element. The values are written inside the transaction
                            // started above and committed in the finally block.
                            FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationServices.SaveElementOrientation (ee, currentParameter);
                        }

                        _elementBrowser.AddToAllParametersIfNeeded (currentParameter, selectedElements);
                        _elementBrowser.AddToSelectedParameters (currentParameter);

                        _elementBrowser.RefreshDataLIGHT (currentParameter, null, true, true, false);
                    }
                }
                catch { }
                finally
                {
                    CommitModelessTransaction (false);
                }
            }
        }

        private void menuItemSetSwingDirection_Click (object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless (() => { menuItemSetSwingDirection_ClickTask (sender, e); });
        }

        /// <summary>
        /// Writes swing directions into a text parameter for the category chosen through the grid.
        /// It differs from the flip command in two ways: no captions or menu text are passed, and a
        /// selection of zero or one element is replaced by null before Write is called.
        /// </summary>
        private void menuItemSetSwingDirection_ClickTask (object sender, System.EventArgs e)
        {
            string currentParameter = null;
            List<Element> allCurrentCatInstances = null;
            System.Windows.Forms.DataGridView bidInstance = _elementBrowser.bidBrowser.DataGridView;
            bool isSelectedParameter = false;
            Autodesk.Revit.DB.Category selectedCategory = null;

            if (
                FenveRex.Extentions
                    .Common
                    .Controls
                    .Modify2MenuCommands
                    .CopyHostElementMarkCommand
                    .CopyHostElementMarkGetDataFromDataGridREFACTORED
                    (
                        out isSelectedParameter,
                        ref selectedCategory,
                        ref currentParameter,
                        ref allCurrentCatInstances,
                        ref bidInstance,
                        _uiApp.ActiveUIDocument.Document,
                        StorageType.String
                    )
                )
            {
                try
                {
                    StartTransactionForModeless (Tallenex.Mui.Localization.GetString ("menuItemSetSwingDirection"));
                    //  Indicate if param is selected or enter new one - Get from user
                    if (isSelectedParameter)
                    {
                        currentParameter = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter
                            .GetParameter (
                                _uiApp.ActiveUIDocument.Document,
                                selectedCategory,
                                "",
                                ParameterType.Text,
                                "",
                                0,
                                0,
                                false
                                , false
                            );
                    }


                    if (!string.IsNullOrWhiteSpace (currentParameter))
                    {
                        // For example, with one selected door the list becomes null, while with
                        // three selected doors those three are passed on. Write takes the list by
                        // ref, so it can hand back a different list.
                        if (allCurrentCatInstances.Count == 0 || allCurrentCatInstances.Count == 1)
                        {
                            allCurrentCatInstances = null;
                        }
                        if (
                            FenveRex.Extentions.Common
                                .Controls
                                .SwingDirection
                                .SwingDirection
                                .Write (
                                    _uiApp.ActiveUIDocument.Document,
                                    selectedCategory,
                                    currentParameter,
                                    ref allCurrentCatInstances,
                                    null,
                                    null,
                                    false,
                                    null,
                                    false,
                                    false
                                )
                            )
                        {
                            // If the list is still null after Write, all elements in the browser
                            // are used when registering the parameter for display.
                            if (allCurrentCatInstances == null)
                            {
                                allCurrentCatInstances = _elementBrowser.GetAllElementsAsElements ();
                            }
                            _elementBrowser.AddToAllParametersIfNeeded (currentParameter, allCurrentCatInstances);
                            _elementBrowser.AddToSelectedParameters (currentParameter);

                            _elementBrowser.RefreshDataLIGHT (currentParameter, null, true, true, false);
                        }
                    }
                }
                catch { }
                finally
                {
                    // The transaction is committed here even when an exception above was
                    // swallowed.
                    CommitModelessTransaction (false);
                }

            }
        }
    }
}
