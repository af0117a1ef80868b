/*
 * Links the rows selected in a bid data grid to the Revit model. It selects the matching elements,
 * shows them, or isolates them in the active view by hiding everything else. InitializeConroller
 * registers four commands with matching context menu items and hooks the grid mouse,
 * column-selection, delete and form-closing events. _isLoaded and _execute gate when grid
 * selection is pushed to Revit. HiddenElements records what the isolate step hid, so the unhide
 * command and form closing can restore exactly those elements. In modeless mode each model change
 * opens its own transaction around a sub-transaction.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using NordeMex.Global;
using FenveRex.Extentions.BIDGUI.CommandsController;
using FenveRex.Extentions.BIDGUI.UserControls;
using FenveRex.Extentions.BIDGUI.CommandManager;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Ac.Mui;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.BIDGUI.Utils;

namespace FenveRex.Extentions.BIDGUI.ElementViewController
{
    public class ElementViewControl
    {
        protected DocumentContainer _docHolder;
        protected UcBidData _bidData;
        protected List<Element> _selectedElements;
        /// <summary>
        /// Backing field for HiddenElements; it holds only elements this class hid and confirmed as
        /// hidden after regeneration.
        /// </summary>
        private ElementSet _hiddenElements;
        /// <summary>
        /// Domain name passed to TaskExecutor for every queued task; it falls back to an empty name
        /// when no bid control is attached.
        /// </summary>
        private string ModelessDomainName
        {
            get
            {
                if(_bidData != null)
                {
                    return _bidData.ModelessDomainName;
                }
                return "";
            }
        }
        /// <summary>
        /// While false, SelectElementsInProject does nothing and keeps the previous
        /// _selectedElements; the mouse handlers and the column-selection and delete events toggle
        /// it.
        /// </summary>
        public bool _isLoaded;
        /// <summary>
        /// Created on first access so callers can test Size without a null check.
        /// </summary>
        public ElementSet HiddenElements
        {
            get
            {
                if(_hiddenElements == null)
                {
                    _hiddenElements = new ElementSet();
                }
                return _hiddenElements;
             }
        }
        /// <summary>
        /// Only in Modless mode do IsolateElements and UnhideHiddenElements open and commit their
        /// own outer transaction; in Modal mode they run just the sub-transaction.
        /// </summary>
        public NordeMex.Global.FormDialogType FormDialogType = NordeMex.Global.FormDialogType.Modless;
        /// <summary>
        /// Cleared by DisableSelection during column selection or delete, so mouse clicks on the
        /// grid neither block nor trigger selection until EnableSelectionAndSelect runs.
        /// </summary>
        public bool _execute = true;

        public ElementViewControl(FenveRex.Extentions.BIDGUI.UserControls.UcBidData formBidBrowser, string elementObjectColumnName, DocumentContainer docHolder)
        {
            _bidData = formBidBrowser;
            _docHolder = docHolder;
        }

        /// <summary>
        /// Must run once after construction and after the control is placed on a form, since
        /// FindForm is dereferenced without a check. Each command is registered under the same
        /// GlobalConstants name as its context menu item, which is how a menu click finds its
        /// handler. Event hooks are attached even when no commands controller exists.
        /// </summary>
        public virtual void InitializeConroller()
        {
            if (_bidData.CommandsController != null)
            {
                _bidData.CommandsController._commandManager.Commands.Add(new Command(GlobalConstants.menuItemRefreshView, menuItemRefreshView_Click));
                _bidData.CommandsController._commandManager.Commands.Add(new Command(GlobalConstants.menuItemShowElementById, menuItemShowElementById_Click));
                _bidData.CommandsController._commandManager.Commands.Add(new Command(GlobalConstants.menuItemIsolateSelectedElementsInActiveView, menuItemIsolateSelectedElementsInActiveView_Click));
                _bidData.CommandsController._commandManager.Commands.Add(new Command(GlobalConstants.menuItemUnhideHiddenElements, menuItemUnhideHiddenElements_Click));

                ToolStripMenuItem menuItemRefreshView = BidDataCommandsController.CreateToolStripMenuItem(GlobalConstants.menuItemRefreshView, GlobalConstants.menuItemRefreshView, "", "");
                _bidData.CommandsController._contextMenuItems.Add(menuItemRefreshView.Name, menuItemRefreshView);

                ToolStripMenuItem menuItemShowElementById = BidDataCommandsController.CreateToolStripMenuItem(GlobalConstants.menuItemShowElementById, GlobalConstants.menuItemShowElementById, "", "");
                _bidData.CommandsController._contextMenuItems.Add(menuItemShowElementById.Name, menuItemShowElementById);

                ToolStripMenuItem menuItemIsolateSelectedElementsInActiveView = BidDataCommandsController.CreateToolStripMenuItem(GlobalConstants.menuItemIsolateSelectedElementsInActiveView, GlobalConstants.menuItemIsolateSelectedElementsInActiveView, "", "");
                _bidData.CommandsController._contextMenuItems.Add(menuItemIsolateSelectedElementsInActiveView.Name, menuItemIsolateSelectedElementsInActiveView);

                ToolStripMenuItem _menuItemUnhideHiddenElements = BidDataCommandsController.CreateToolStripMenuItem(GlobalConstants.menuItemUnhideHiddenElements, GlobalConstants.menuItemUnhideHiddenElements, "", "");
                _bidData.CommandsController._contextMenuItems.Add(_menuItemUnhideHiddenElements.Name, _menuItemUnhideHiddenElements);
            }

            // Column selection and delete are bracketed: selection sync is switched off before
            // them and switched back on afterwards, with a fresh Revit selection.
            _bidData.BeforeSelectColumns += new EventHandler(DisableSelection);
            _bidData.AfterSelectColumns += new EventHandler(EnableSelectionAndSelect);
            _bidData.BeforeDelete += new EventHandler(DisableSelection);
            _bidData.AfterDelete += new EventHandler(EnableSelectionAndSelect);
            _bidData.dataGridView.MouseUp += dataGridView_MouseUp;
            _bidData.dataGridView.MouseDown += dataGridView_MouseDown;
            var form = _bidData.FindForm();
            form.FormClosing += ElementViewControl_FormClosing;
            _isLoaded = true;
        }

        /// <summary>
        /// Pressing the left button clears _isLoaded, so any SelectElementsInProject call made
        /// while the button is held (for example during a drag over rows) does nothing; the release
        /// handler then selects once.
        /// </summary>
        private void dataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if(e.Button == System.Windows.Forms.MouseButtons.Left && _execute)
            {
                _isLoaded = false;
            }
        }

        /// <summary>
        /// Runs a single selection of the final grid rows plus a view refresh when the left button
        /// is released.
        /// </summary>
        private void dataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left && _execute)
            {
                _isLoaded = true;
                SelectElementsInProject(true);
            }
        }

        private void menuItemRefreshView_Click(object sender, EventArgs e)
        {
            try
            {
                _docHolder.RefreshActiveView();
            }
            catch { }
        }

        public virtual void menuItemShowElementById_Click(object sender, EventArgs e)
        {
            ShowElement();
        }
        /// <summary>
        /// Refreshes the grid selection, drops null and linked elements, and asks ViewUtils to show
        /// the remainder in the active UI document. If _isLoaded is false the old list is reused;
        /// while it is still null the loop throws and the outer catch ends the call.
        /// </summary>
        public virtual void ShowElement()
        {
            try
            {
                SelectElementsInProject();
                ElementSet elements = new ElementSet();
                foreach (var e in _selectedElements)
                {
                    // Per-element try keeps one failing link check from dropping the other
                    // elements.
                    try
                    {
                        if (e != null && !DocumentUtils.IsElementLinked(e, _docHolder.CurrentProjectDocument))
                        {
                            elements.Insert(e);
                        }
                    }
                    catch { }
                }
                ViewUtils.ShowElements(_docHolder.ActiveUiDocument, elements);
            }
            catch { }
        }
        /// <summary>
        /// Runs through TaskExecutor so the model change happens in the context the modal or
        /// modeless form needs.
        /// </summary>
        public virtual void menuItemIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(IsoleteSelectedElementsInDataGrid, ModelessDomainName);
        }
        /// <summary>
        /// Same filtering as ShowElement but without a per-element try, so one failing link check
        /// aborts the whole isolate. Isolation starts only when at least one element survives the
        /// filter.
        /// </summary>
        public void IsoleteSelectedElementsInDataGrid()
        {
            try
            {
                SelectElementsInProject();
                var isolateElements = new ElementSet();
                foreach (var e in _selectedElements)
                {
                    if (e != null && !DocumentUtils.IsElementLinked(e, _docHolder.CurrentProjectDocument))
                    {
                        isolateElements.Insert(e);
                    }
                }
                if (isolateElements != null && isolateElements.Size > 0)
                {
                    InitIsolateElements(isolateElements);
                }
            }
            catch { }
        }
        /// <summary>
        /// Resolves the view from the current document's active view; with no active view nothing
        /// is isolated.
        /// </summary>
        public virtual void InitIsolateElements(ElementSet elementsToIsolate)
        {
            try
            {
                Autodesk.Revit.DB.View view = _docHolder.CurrentProjectDocument.ActiveView;
                if (view != null)
                {
                    IsolateElements(elementsToIsolate, view);
                }
            }
            catch { }
        }
        /// <summary>
        /// Isolates by hiding every non-type element visible in the view except the targets.
        /// Elements the user had already hidden are skipped, so they are never recorded and never
        /// unhidden later. Example: the view shows walls A, B and C. Isolating A hides and records
        /// B and C. Isolating B next first unhides B and C, which clears the set, then hides and
        /// records A and C.
        /// </summary>
        public virtual void IsolateElements(ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
        {
            
            if (FormDialogType == NordeMex.Global.FormDialogType.Modless)
            {
                _docHolder.StartTransaction(Localization.GetString("menuItemIsolateSelectedElementsInActiveView"));

            }
            try
            {
                _docHolder.StartSubTransaction();
                // Restoring the previous isolation first stops hidden sets from piling up;
                // UnhideHiddenElements also clears HiddenElements once it succeeds.
                if (HiddenElements.Size > 0)
                {
                    UnhideHiddenElements(HiddenElements);
                }
                // Collecting with the view id limits the candidates to elements visible in that
                // view.
                FilteredElementCollector visableElements= new FilteredElementCollector(view.Document, view.Id);
                List<ElementId> idsToIsolate = GeneralUtils.ConvertToListOfIds(elementsToIsolate);
                var elements = visableElements.WhereElementIsNotElementType().Excluding(idsToIsolate).ToElements();

                foreach (Element e in elements)
                {
                    // Linked elements, elements the view cannot hide and elements already hidden
                    // are left out, so HiddenElements holds only what this call changes.
                    if (!DocumentUtils.IsElementLinked(e, _docHolder.CurrentProjectDocument) && e.CanBeHidden(view) && !e.IsHidden(view))
                    {
                        HiddenElements.Insert(e);
                    }
                }
                try
                {
                    ViewUtils.HideElements(view, HiddenElements);
                }
                catch { }
                _docHolder.CommitSubTransaction();
                _docHolder.RegenerateWithRefreshActiveView();
                // After regeneration, elements that did not actually become hidden are removed, so
                // a later unhide targets only real changes.
                foreach (Element e in HiddenElements)
                {
                    if (!e.IsHidden(view))
                    {
                        HiddenElements.Erase(e);
                    }
                }
                if (FormDialogType == NordeMex.Global.FormDialogType.Modless)
                {
                    _docHolder.CommitTransaction();
                }
            }
            catch { }
            finally
            {
                // The finally block calls CommitSubTransaction(true) and, in modeless mode,
                // CommitTransaction(true) on every path, including after a normal commit or a
                // swallowed exception.
                _docHolder.CommitSubTransaction(true);
                if (FormDialogType == NordeMex.Global.FormDialogType.Modless)
                {
                    _docHolder.CommitTransaction(true);
                }
            }
        }
        private void menuItemUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            UnhideHiddenElemens();
        }

        /// <summary>
        /// Does nothing when no elements are recorded; otherwise queues the unhide through
        /// TaskExecutor.
        /// </summary>
        public void UnhideHiddenElemens()
        {
            try
            {
                if (HiddenElements.Size > 0)
                {
                    TaskExecutor.ExecuteTaskModalOrModless(delegate () { UnhideHiddenElements(HiddenElements); }, ModelessDomainName);
                }
            }
            catch { }
        }
        /// <summary>
        /// Keeps only non-null, non-linked elements that are hidden in the document's current
        /// active view; elements hidden in another view are not found and stay hidden. If none
        /// qualify, the passed set is left unchanged. Otherwise both the working set and the passed
        /// set are cleared after unhiding. All callers here pass HiddenElements, so the recorded
        /// state resets.
        /// </summary>
        public void UnhideHiddenElements(ElementSet elements)
        {
            try
            {
                if (elements != null && elements.Size > 0)
                {
                    ElementSet unhideElements = new ElementSet();
                    foreach (Element e in elements)
                    {
                        if (e != null && !DocumentUtils.IsElementLinked(e, _docHolder.CurrentProjectDocument) && e.IsHidden(_docHolder.CurrentProjectDocument.ActiveView))
                        {
                            unhideElements.Insert(e);
                        }
                    }

                    if (unhideElements != null && unhideElements.Size > 0)
                    {
                        if (FormDialogType == NordeMex.Global.FormDialogType.Modless)
                        {
                            _docHolder.StartTransaction(Localization.GetString("menuItemUnhideHiddenElements"));

                        }
                        _docHolder.StartSubTransaction();
                        ViewUtils.UnHideElements(_docHolder.CurrentProjectDocument.ActiveView, unhideElements);
                        unhideElements.Clear();
                        elements.Clear();
                        _docHolder.CommitSubTransaction();
                        _docHolder.RegenerateWithRefreshActiveView();
                        if (FormDialogType == NordeMex.Global.FormDialogType.Modless)
                        {
                            _docHolder.CommitTransaction();
                        }
                    }
                }
            }
            catch { }
            finally
            {
                _docHolder.CommitSubTransaction(true);
                if (FormDialogType == NordeMex.Global.FormDialogType.Modless)
                {
                    _docHolder.CommitTransaction(true);
                }
            }
        }
        /// <summary>
        /// Handler for BeforeSelectColumns and BeforeDelete.
        /// </summary>
        public void DisableSelection(object sender, EventArgs e)
        {
            _isLoaded = false;
            _execute = false;
        }
        /// <summary>
        /// Handler for AfterSelectColumns and AfterDelete; it reopens both gates, then reselects
        /// the grid rows in Revit with a refresh through TaskExecutor.
        /// </summary>
        public void EnableSelectionAndSelect(object sender, EventArgs e)
        {
            try
            {
                _isLoaded = true;
                _execute = true;
                TaskExecutor.ExecuteTaskModalOrModless(delegate () { SelectElementsInProject(true); }, ModelessDomainName);
            }
            catch { }
        }
        /// <summary>
        /// Reads the selected grid rows into _selectedElements and selects them in the active UI
        /// document. An empty or null result is replaced by an empty list, so later loops never see
        /// null from this path. The optional refresh redraws the active view after selecting.
        /// </summary>
        public void SelectElementsInProject(bool refresh = false)
        {
            try
            {
                if (_isLoaded)
                {
                    _selectedElements = BidDataUtils.GetSelectedElements(_bidData.dataGridView);
                    if (!CollectionUtils.IsNullOrEmpty((System.Collections.ICollection)_selectedElements))
                    {
                        SelectionUtils.SelectElements(_docHolder.ActiveUiDocument, _selectedElements, true);
                    }
                    else
                    {
                        _selectedElements = new List<Element>();
                    }
                    if (refresh && _docHolder != null)
                    {
                        _docHolder.RefreshActiveView();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// This is sometimes neccessary if we work with override reset controller - for instance unhide hidden
        /// elements so that we make sure that we unhide all the elements in this case. 
        /// </summary>
        private void ElementViewControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Unhides whatever isolation left hidden when the hosting form closes, queued
                // through TaskExecutor like the menu command.
                if (HiddenElements.Size > 0)
                {
                    TaskExecutor.ExecuteTaskModalOrModless(delegate () { UnhideHiddenElements(HiddenElements); }, ModelessDomainName);
                }
            }
            catch
            {
            } 
        }
    }
}
