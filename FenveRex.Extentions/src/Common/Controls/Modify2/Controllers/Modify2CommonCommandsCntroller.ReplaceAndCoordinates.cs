/*
 * Runs the element browser's menu commands for this controller: it writes computed coordinate text
 * into a text parameter, opens category browser dialogs that replace windows, doors or curtain
 * walls, decides whether the window and door replace items apply to a selection, and syncs the
 * browser's selected rows with the model selection. The click handlers pass their work to
 * TaskExecutor.ExecuteTaskModalOrModless and hold no state of their own. The other methods share
 * the _elementBrowser grid, tree and selection state and the _uiApp application.
 * CalculateCoordinates is the only method here that opens a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Mui;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using NordeMex.DebugUtilities;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.Common.Interfaces;
using Form = System.Windows.Forms.Form;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller
     : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Gets the parameter name, category and elements from the data grid and stops if that call
        /// fails. Inside a modeless transaction it writes the text from CalculateCoordinatess into
        /// each element's text parameter of that name, then refreshes the browser so the column
        /// shows the new values. The finally block commits on every exit, including the early
        /// return and any exception the empty catch ends.
        /// </summary>
        private void CalculateCoordinates(CalculateCoordinates.CurveCalculationtype pointType)
        {
            string markName = null;
            List<Element> elements = null;
            var form = _elementBrowser.bidBrowser.DataGridView;
            // The call below sets this flag; when it is true, the parameter name is read through
            // InstaceTextParametersGetter for the category instead of from the grid.
            bool hostOnlyFromClickedCellOrAll =false;
            Category cat = null;
            // Only parameters with string storage are asked for, which matches the text-type check
            // made before each write.
            bool success = CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(  out hostOnlyFromClickedCellOrAll, ref cat, ref markName, ref elements, ref form, _uiApp.ActiveUIDocument.Document, StorageType.String);
            if (success)
            {
                try
                {
                    StartTransactionForModeless(Localization.GetString("menuItemCalculateCoordinates"));
                    if (hostOnlyFromClickedCellOrAll)
                    {
                        markName = SortMark.InstaceTextParametersGetter.GetParameter(_uiApp.ActiveUIDocument.Document,
                            cat, "",
                        ParameterType.Text
                        , "");
                    }
                    // A missing or blank name stops the command before any element changes, but
                    // the transaction is still committed in finally.
                    if (string.IsNullOrWhiteSpace(markName))
                    {
                        return;
                    }
                    // Elements are chosen in steps: the grid's list, else the browser's selected
                    // elements of the category. For example, no elements from the grid and one
                    // selected element in the browser widens to every element of the category,
                    // while two selected stay as they are.
                    if (elements.Count == 0)
                    {
                        elements = _elementBrowser.GetSelectedElementsCategory(cat.Id.IntegerValue);
                    }
                    if (elements.Count == 1)
                    {
                        // if only one element is selected apply to all 
                        elements = _elementBrowser.GetAllElementsAsElementsForCategory(cat.Id.IntegerValue);
                    }
                    // One CalculateCoordinates instance serves all elements in the loop.
                    var calculatePointManager = new CalculateCoordinates(_uiApp, true);
                    foreach (var element in elements)
                    {
                        var parameter = element.GetParameter(markName);
                        // Elements that lack the named parameter, or where it is not a text
                        // parameter, are skipped without notice.
                        if (parameter != null && parameter.Definition.ParameterType == ParameterType.Text)
                        {
                            var pointText = calculatePointManager.CalculateCoordinatess(element, pointType);
                            parameter.Set(pointText);
                        }
                    }
                    // The definitions dictionary is passed empty, together with the shared
                    // parameter file from InstaceTextParametersGetter.
                    var definations = new Dictionary<string, SharedParameters.Definition>();

                    SharedParameters.CreateSharedParametersNew( _uiApp.ActiveUIDocument.Document,
                        SortMark.InstaceTextParametersGetter.tools4RevitSharedFile,
                                    "", definations, false, true, false, false);
                    // The name is added to the browser's parameter lists before the refresh so the
                    // written column is included in the redraw.
                    _elementBrowser.AddToAllParametersIfNeeded(markName, elements);
                    _elementBrowser.AddToSelectedParameters(markName);
                    _elementBrowser.RefreshDataLIGHT(markName, null, true, true);
                }
                catch
                {
                }
                finally
                {
                    CommitModelessTransaction(false);
                }
            }
        }



        /// <summary>
        /// Each click handler only wraps its matching Task method for TaskExecutor, which decides
        /// whether it runs modal or modeless.
        /// </summary>
        private void ReplaceWindowClick(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => { ReplaceWindowClickTask(sender, e); });
        }




        /// <summary>
        /// Builds a window category browser dialog for the selected ids. The controller is
        /// initialized first and then handed to the form's Initialize, after the OK and
        /// keep-old-dimensions callbacks are wired to it.
        /// </summary>
        private void ReplaceWindowClickTask(object sender, EventArgs e)
        {
            List<Element> elements = _elementBrowser.GetSelectedElements();
            var ids = elements.GetElementIds();

            ElementId categoryId = new ElementId(BuiltInCategory.OST_Windows);
            Form form = new Form();
            var cf = new CategoryBrowserForm(null);

            // When every selected element is a skylight, OK replaces with a skylight. The family
            // filter uses the Include variant, while the other branch uses the Exclude variant
            // with identical arguments.
            if (ids.isAllSelectedSkylights(_elementBrowser.uiApp))
            {
                var controler = new CategoryBrowserController();
                controler.Initialize(_elementBrowser.uiApp, categoryId, ids, form);
                cf.buttonOkCallBack(controler.replaceWithSkylightCall);
                cf.cbKeepOldDimensionsCallBack(controler.cbKeepOldDimensionsCheckedChanged);
                cf.Initialize(_elementBrowser.uiApp, categoryId, ids, form, controler);

                const int window = 4;
                cf.IncludeOnlyCategoryFamilyHavingBuiltinParameter(categoryId, (BuiltInParameter)(-1012843), StorageType.Integer, window);
            }
            else
            {
                var controler = new CategoryBrowserController();
                controler.Initialize(_elementBrowser.uiApp, categoryId, ids, form);
                cf.buttonOkCallBack(controler.replaceWithWindowCall);
                cf.cbKeepOldDimensionsCallBack(controler.cbKeepOldDimensionsCheckedChanged);
                cf.Initialize(_elementBrowser.uiApp, categoryId, ids, form, controler);
                cf.buttonTypeNameConfigurationVisible(true);
                const int window = 4;
                cf.ExcludeCategoryFamilyHavingBuiltinParameter(categoryId, (BuiltInParameter)(-1012843), StorageType.Integer, window);

            }

            cf.SetFormCaption(Localization.GetString("menuItemReplaceWindow"));
            // ShowDialog blocks until the dialog closes; any replacement runs through the
            // controller callbacks wired above.
            cf.ShowDialog();
        }

        /// <summary>
        /// if all selected element is wndow - return true
        /// If ALL elements is window type - return true
        /// </summary>
        /// <param name="selectedElements"></param>
        public bool SetReplaceWindowVisible(List<Element> selectedElements, UIApplication uiApp)
        {
            // Returns false if any non-null element belongs to a document that is not the active
            // one; that check uses the uiApp argument, while the skylight checks use _uiApp.
            // Traces: [window, window] gives true; [window, door] gives false through Any; [door,
            // window] counts 1 of 2 and gives false.
            int windowFoundCount = 0;
            foreach (var element in selectedElements)
            {
                if (element != null && !DocumentUtils.IsActiveUIDocument(uiApp, element.Document))
                    return false;
            }
            // When the first element is a window, every other element must be a window too, and
            // skylights and windows must not be mixed; the count loop below runs only when the
            // first element is not a window.
            if (selectedElements.Count > 0 && selectedElements[0] != null && selectedElements[0].Category != null
                && selectedElements[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                if (selectedElements.Any(x => x != null && (x.Category == null || x.Category.Id.IntegerValue != (int)BuiltInCategory.OST_Windows)))
                {
                    return false;
                }
                var ids = selectedElements.GetElementIds();
                if (ids.isAtLeastOneSkylightAndOneWindow(_uiApp))
                {
                    return false;
                }
                if (ids.isAllSelectedSkylights(_uiApp))
                {
                    return true;
                }
                return true; // visible

            }
            // On this path a null element or one with no category makes the result false at once.
            foreach (var element in selectedElements)
            {
                if (element == null || element.Category == null)
                {
                    return false;
                }
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                {
                    windowFoundCount++;
                }
            }
            // An empty list gives false because of the zero check; the first-element test above
            // is skipped for it.
            if (windowFoundCount == selectedElements.Count)
            {
                if (windowFoundCount != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// if all selected element is Door - return true
        /// If ALL elements is Door type - return true
        /// </summary>
        /// <param name="selectedElements"></param>
        public bool SetReplaceDoorVisible(List<Element> selectedElements, UIApplication uiApp)
        {
            // True only when the list is non-empty and every element is in the active document and
            // in the door category. For example, [door, door] counts 2 of 2 and gives true, and
            // [door, wall] counts 1 of 2 and gives false.
            int doorFoundCount = 0; ;
            foreach (var element in selectedElements)
            {
                if (!DocumentUtils.IsActiveUIDocument(uiApp, element.Document))
                    return false;
                if (element.Category == null) return false;
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                {
                    doorFoundCount++;
                }
            }
            if (doorFoundCount == selectedElements.Count)
            {
                if (doorFoundCount != 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void ReplaceDoorClick(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => { ReplaceDoorClickTask(sender, e); });
        }


        /// <summary>
        /// Elements with no Location are removed before the ids are taken, so only located doors
        /// reach the dialog. Unlike the window dialog, the keep-old-dimensions checkbox is shown
        /// explicitly.
        /// </summary>
        private void ReplaceDoorClickTask(object sender, EventArgs e)
        {
            List<Element> elements = _elementBrowser.GetSelectedElements();
            elements.RemoveAll(x => x.Location == null);
            var ids = elements.GetElementIds();

            ElementId categoryId = new ElementId(BuiltInCategory.OST_Doors);
            Form form = new Form();
            var cf = new CategoryBrowserForm(null);
            var controler = new CategoryBrowserController();
            controler.Initialize(_uiApp, categoryId, ids, form);
            cf.buttonOkCallBack(controler.replaceWithDoorCall);
            cf.cbKeepOldDimensionsCallBack(controler.cbKeepOldDimensionsCheckedChanged);
            cf.Initialize(_uiApp, categoryId, ids, form, controler);
            cf.ShowKeepOldDimensionsCheckBox(true);
            cf.buttonTypeNameConfigurationVisible(true);
            cf.SetFormCaption(Localization.GetString("menuItemReplaceDoor"));
            cf.ShowDialog();
        }

        private void ReplaceCurtainWallClick(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => { ReplaceCurtainWallClickTask(sender, e); });
        }

        /// <summary>
        /// Lists window category families and uses the same Exclude filter as the non-skylight
        /// window branch; OK replaces the selected curtain walls with the chosen window.
        /// </summary>
        private void ReplaceCurtainWallClickTask(object sender, EventArgs e)
        {
            List<Element> elements = _elementBrowser.GetSelectedElements();
            var ids = elements.GetElementIds();

            ElementId categoryId = new ElementId(BuiltInCategory.OST_Windows);

            Form form = new Form();
            var cf = new CategoryBrowserForm(null);
            var controler = new CategoryBrowserController();
            controler.Initialize(_uiApp, categoryId, ids, form);
            cf.buttonOkCallBack(controler.replaceCurtainWallWithWindowCall);
            cf.cbKeepOldDimensionsCallBack(controler.cbKeepOldDimensionsCheckedChanged);
            cf.Initialize(_uiApp, categoryId, ids, form, controler);

            const int window = 4;
            cf.ExcludeCategoryFamilyHavingBuiltinParameter(categoryId, (BuiltInParameter)(-1012843), StorageType.Integer, window);
            cf.ShowKeepOldDimensionsCheckBox(true);
            cf.buttonTypeNameConfigurationVisible(true);
            cf.SetFormCaption(Localization.GetString("menuItemReplaceCurtainWallWithWindow"));
            cf.ShowDialog();
        }


        /// <summary>
        /// Marks in the browser the rows that match the given set, or the current model selection
        /// when the set is null or empty. If the tree has no root node, reading Nodes[0] throws,
        /// the catch leaves rootNode null, and nothing happens.
        /// </summary>
        public void FilterSelectedElements(SelElementSet es = null)
        {
            TreeNode rootNode = null;
            try
            {
                rootNode = _elementBrowser.bidBrowser.treeView.Nodes[0];
            }
            catch
            {
            }
            if (rootNode == null)
            {
                return;
            }
            var allElements = _elementBrowser._allElements;
            // The browser selection is cleared before the emptiness check, so an empty selection
            // returns with the set cleared but the grid not redrawn.
            _elementBrowser.selectedElements = new HashSet<ElementInfoCS>();
            if (es == null || es.Size == 0)
            {
                es = GetSelectedElementsOfBrowserCategories();
            }

            if (es.Size == 0)
            {
                return;
            }
            foreach (Element e in es)
            {
                var ei = new ElementInfoCS(e, true);
                // Rows are matched by FullId with a full scan for each element. Only a single
                // exact match is added; zero or several matches leave that element unselected.
                var elementsFound = allElements.Where((item) => { return item.FullId == ei.FullId; }).ToList();

                if(elementsFound.Count == 1)
                {
                    var toSelect = elementsFound.FirstOrDefault();
                    _elementBrowser.selectedElements.Add(toSelect);
                }
            }

            // The temporary table is rebuilt from the root node and shown, then the tree's
            // after-select handler is run with null arguments to refresh what depends on the
            // selection.
            var tmpTable = _elementBrowser.bidBrowser.GetTmpTable();
            _elementBrowser.bidBrowser.ViewGridRows(tmpTable, rootNode);
            _elementBrowser.bidBrowser.ShowTmpTable(tmpTable);
            _elementBrowser.bidBrowser_TreeAfterSelect(null, null);
        }
        /// <summary>
        /// Returns the current selection without the elements whose category is not shown in the browser
        /// </summary>
        public SelElementSet GetSelectedElementsOfBrowserCategories()
        {
            // Filters the current selection set in place by category. For example, with a wall, a
            // tag and a door selected and a browser showing walls and doors, the first pass
            // removes the tag and restarts; the second pass removes nothing and ends, returning
            // the wall and the door.
            var es = _elementBrowser.uiApp.ActiveUIDocument.Selection.Elements;
            var allCategories = _elementBrowser.GetAllElementsCategories();
            for (bool removed = true; removed;)  // Due to iterator we should loop until nothing is removed
            {
                removed = false;
                foreach (Element e in es)
                {
                    var exist = false;
                    // Linear search over the browser's categories, comparing each key with the
                    // element's category id.
                    foreach (KeyValuePair<int, Category> item in allCategories)
                    {
                        if (item.Key == e.Category.Id.IntegerValue)
                        {
                            exist = true;
                            break;
                        }
                    }

                    if (!exist)
                    {
                        es.Remove(e);
                        removed = true;
                        break;    // exit current loop and repeat all
                    }

                }
            }


            return es;
        }

        /// <summary>
        /// Empty virtual method; calling it does nothing unless a derived controller overrides it.
        /// </summary>
        public virtual void AfterInitalizeMenuCommands()
        {
        }
    }
}
