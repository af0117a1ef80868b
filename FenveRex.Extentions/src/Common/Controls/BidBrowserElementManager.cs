/*
 * Links a grid browser of Revit elements to the active document. Rows picked in the grid become
 * the document selection, a context menu can refresh, show, isolate or unhide those elements, and
 * a checkbox turns on a dynamic section box. The constructors and Init overloads only store
 * references. GenerateElementSelectionFunction must run after them to create the checkbox and the
 * named menu items and to hook the events. It also sets _isLoaded, which gates selection syncing.
 * Elements hidden by isolation are kept with their view, so a later isolation, the unhide item or
 * closing the form can restore them.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using NordeMex.ElementUtils;
using NordeMex.ElementExtentions;

using FenveRex.Extentions.Common.Enums;

using Tallenex.Mui;
using Panel = System.Windows.Forms.Panel;

namespace FenveRex.Extentions.Common.Controls
{
    public class BidBrowserElementManager
    {
        /// <summary>
        /// Source of the grid, the context menu and the column and tree events that this manager
        /// subscribes to.
        /// </summary>
        protected BidBrowser _bidBrowser;

        /// <summary>
        /// Name of the grid column whose cell holds, for each row, either an Element or an
        /// ElementInfoCS. Rows in grids lacking this column add nothing.
        /// </summary>
        protected string _objectColumnName;
        protected UIApplication _uiApp;
        /// <summary>
        /// Taken from the active UI document at construction. Every collector, sub-transaction and
        /// regeneration here runs against it.
        /// </summary>
        protected Document _document;

        /// <summary>
        /// A fresh UIDocument wrapping _document, used for the selection and for refreshing the
        /// active view.
        /// </summary>
        protected UIDocument _uidoc;

        /// <summary>
        /// Rebuilt from scratch by each RetrieveSelectedRows. It can contain null entries from
        /// ElementInfoCS cells, which callers skip.
        /// </summary>
        protected List<Element> _selectedElements;
        /// <summary>
        /// Elements that the last isolation actually hid. UnhideHiddenElements empties it.
        /// </summary>
        protected ElementSet _hiddenElements;
        /// <summary>
        /// View in which isolation hid elements. While it is null, unhiding falls back to the
        /// document's active view.
        /// </summary>
        private Autodesk.Revit.DB.View _hiddenView;

        /// <summary>
        /// Host form, used as the checkbox parent when no panel or table is given, and as the
        /// source of the FormClosed cleanup.
        /// </summary>
        protected Form _form;

        /// <summary>
        /// Checkbox position, used only when neither _panel nor _tableLayoutPanelDynamicBox is set.
        /// It defaults to 25,25 unless an XY constructor or Init supplies values.
        /// </summary>
        protected int _x = 25;
        protected int _y = 25;
        /// <summary>
        /// Tracks whether the section box checkbox is on, which decides on each tree selection
        /// whether to box the elements or reset the box.
        /// </summary>
        protected bool _dynamicSectionBoxStatus;

        protected CheckBox _checkBoxDynamicSectionBox;
        protected BidBrowserDynamicSectionBoxCreator _dynamicSectionBox;

        /// <summary>
        /// While false, RetrieveSelectedRows leaves the document selection alone and
        /// _selectedElements stays empty.
        /// </summary>
        public bool _deleteCompleted = true;
        /// <summary>
        /// Set through LinkedFile. While true, the menu items are disabled and no elements are
        /// selected, shown or isolated.
        /// </summary>
        protected bool _linkedFile;

        protected Panel _panel;
        /// <summary>
        /// Second choice for the checkbox host after _panel. This class never assigns it, so only
        /// derived classes can make it apply.
        /// </summary>
        protected TableLayoutPanel _tableLayoutPanelDynamicBox;
        /// <summary>
        /// Gates SelectElementsInProject. It is false from BeforeSelectColumns until
        /// AfterSelectColumns, so the grid rebuild does not push selections into Revit.
        /// </summary>
        protected bool _isLoaded;

        /// <summary>
        /// Leaves every field unset, so a protected Init overload has to run before any other
        /// member is used.
        /// </summary>
        public BidBrowserElementManager() { }

        /// <summary>
        /// Needs an active UI document and a parented browser, because the form is found through
        /// the browser's parent.
        /// </summary>
        public BidBrowserElementManager(
                                        BidBrowser formBidBrowser,
                                        string elementObjectColumnName,
                                        UIApplication uiApp)
        {
            _objectColumnName = elementObjectColumnName;
            _uiApp = uiApp;
            _bidBrowser = formBidBrowser;
            _document = _uiApp.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm(); 
        }

        /// <summary>
        /// Same setup as the matching constructor, for derived classes built with the parameterless
        /// constructor.
        /// </summary>
        protected void Init(
                                        BidBrowser formBidBrowser,
                                        string elementObjectColumnName,
                                        UIApplication uiApp)
        {
            _objectColumnName = elementObjectColumnName;
            _uiApp = uiApp;
            _bidBrowser = formBidBrowser;
            _document = _uiApp.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
        }

        /// <summary>
        /// Only this form and the XY Init store a checkbox position. Other overloads keep 25,25.
        /// </summary>
        public BidBrowserElementManager(
                                        BidBrowser formBidBrowser,
                                        string elementObjectColumnName,
                                        UIApplication uiApp,
                                        int dynamicSectionBoxX,
                                        int dynamicSectionBoxY)
        {
            _objectColumnName = elementObjectColumnName;
            _uiApp = uiApp;
            _bidBrowser = formBidBrowser;
            _document = _uiApp.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
            _x = dynamicSectionBoxX;
            _y = dynamicSectionBoxY;
        }

        /// <summary>
        /// With a panel supplied, GenerateElementSelectionFunction places the checkbox in that
        /// panel instead of on the form.
        /// </summary>
        public BidBrowserElementManager(
                                        BidBrowser formBidBrowser,
                                        string elementObjectColumnName,
                                        UIApplication uiApp,
                                        Panel panel)
        {
            _objectColumnName = elementObjectColumnName;
            _uiApp = uiApp;
            _bidBrowser = formBidBrowser;
            _document = _uiApp.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
            _panel = panel;
        }

        /// <summary>
        /// Takes the form directly rather than searching up from the browser's parent, unlike the
        /// other overloads.
        /// </summary>
        public BidBrowserElementManager(
                                        Form form,
                                        BidBrowser formBidBrowser,
                                        string elementObjectColumnName,
                                        UIApplication uiApp,
                                        Panel panel)
        {
            _objectColumnName = elementObjectColumnName;
            _uiApp = uiApp;
            _bidBrowser = formBidBrowser;
            _document = _uiApp.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = form;
            _panel = panel;
        }

        /// <summary>
        /// XY variant of Init. It stores the position used when no panel or table hosts the
        /// checkbox.
        /// </summary>
        protected void Init(
                                        BidBrowser formBidBrowser,
                                        string elementObjectColumnName,
                                        UIApplication uiApp,
                                        int dynamicSectionBoxX,
                                        int dynamicSectionBoxY)
        {
            _objectColumnName = elementObjectColumnName;
            _uiApp = uiApp;
            _bidBrowser = formBidBrowser;
            _document = _uiApp.ActiveUIDocument.Document;
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            _form = _bidBrowser.Parent.FindForm();
            _x = dynamicSectionBoxX;
            _y = dynamicSectionBoxY;
        }


                    // Check box visibility option by "external"
        public void SetDynamicSectionBoxVisible(bool visible)
        {
            // Before GenerateElementSelectionFunction runs there is no checkbox, and the call does
            // nothing.
            if (_checkBoxDynamicSectionBox != null)
                _checkBoxDynamicSectionBox.Visible = visible;
        }


        /// <summary>
        /// Must run once after construction. Each call adds another checkbox, another four menu
        /// items with a separator and another set of handlers, so the events would fire twice.
        /// </summary>
        public virtual void GenerateElementSelectionFunction()
        {
            _checkBoxDynamicSectionBox = new CheckBox();
            _checkBoxDynamicSectionBox.Name = "checkBoxDynamicSectionBox";
            _checkBoxDynamicSectionBox.Text = Localization.GetString("checkBoxDynamicSectionBox");
            _checkBoxDynamicSectionBox.AutoSize = true;

                // Check box visibility option by panel constructor
            if (_panel != null)
            {
                // A panel wins over the table layout when both are set, and the form position is
                // used only when neither exists.
                _panel.Controls.Add(_checkBoxDynamicSectionBox);
            }
            // Check box visibility option by table constructor
            else if (_tableLayoutPanelDynamicBox != null)
            {
                _checkBoxDynamicSectionBox.Anchor = AnchorStyles.Left;
                _tableLayoutPanelDynamicBox.Controls.Add(_checkBoxDynamicSectionBox, 0, 0);
            }
            // Check box visibility option by XY constructor
            else
            {
                _checkBoxDynamicSectionBox.Location = new System.Drawing.Point(_x, _y);
                _form.Controls.Add(_checkBoxDynamicSectionBox);
            }
            // Placed last among its siblings' z-order, so that controls already on the host do not
            // cover it.
            _checkBoxDynamicSectionBox.BringToFront();

            _checkBoxDynamicSectionBox.CheckedChanged += new EventHandler(checkBoxDynamicSectionBox_CheckedChanged);

            ToolStripMenuItem miReload = new ToolStripMenuItem();
            // The Name is the key that DisableMenuItems and EnableMenuItems look up. Renaming an
            // item without updating those lookups breaks them.
            miReload.Name = "menuItemRefreshView";
            miReload.Tag = "menuItemRefreshView";
            miReload.Size = new System.Drawing.Size(203, 22);
            miReload.Text = Localization.GetString("menuItemRefreshView");

            _bidBrowser.GridContextMenu.Items.Add(miReload);
            miReload.Click += new EventHandler(miRefreshView_Click);


            ToolStripSeparator tsMenuItems1 = new ToolStripSeparator();
            tsMenuItems1.Size = new System.Drawing.Size(203, 6);
            tsMenuItems1.Name = "menuItemSeparator";

            _bidBrowser.GridContextMenu.Items.Add(tsMenuItems1);

            ToolStripMenuItem miShowElementById = new ToolStripMenuItem();
            miShowElementById.Name = "menuItemShowElementById";
            miShowElementById.Tag = "menuItemShowElementById";
            miShowElementById.Size = new System.Drawing.Size(203, 22);
            miShowElementById.Text = Localization.GetString("menuItemShowElementById");

            _bidBrowser.GridContextMenu.Items.Add(miShowElementById);
            miShowElementById.Click += new EventHandler(miShowElementById_Click);

            ToolStripMenuItem miIsolateElementById = new ToolStripMenuItem();
            miIsolateElementById.Name = "menuItemIsolateSelectedElementsInActiveView";
            miIsolateElementById.Tag = "menuItemIsolateSelectedElementsInActiveView";
            miIsolateElementById.Size = new System.Drawing.Size(203, 22);
            miIsolateElementById.Text = Localization.GetString("menuItemIsolateSelectedElementsInActiveView");

            _bidBrowser.GridContextMenu.Items.Add(miIsolateElementById);
            miIsolateElementById.Click += new EventHandler(miIsolateSelectedElementsInActiveView_Click);

            ToolStripMenuItem miUnhideElementById = new ToolStripMenuItem();
            miUnhideElementById.Name = "menuItemUnhideHiddenElements";
            miUnhideElementById.Tag = "menuItemUnhideHiddenElements";
            miUnhideElementById.Size = new System.Drawing.Size(203, 22);
            miUnhideElementById.Text = Localization.GetString("menuItemUnhideHiddenElements");

            _bidBrowser.GridContextMenu.Items.Add(miUnhideElementById);
            miUnhideElementById.Click += new EventHandler(miUnhideHiddenElements_Click);

            // Each grid selection change becomes a document selection through
            // SelectElementsInProject.
            _bidBrowser.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);

            // Pairing these two handlers suspends syncing while columns are chosen and then syncs
            // once at the end.
            _bidBrowser.BeforeSelectColumns += new EventHandler(_bidBrowser_BeforeSelectColumns);
            _bidBrowser.AfterSelectColumns += new EventHandler(_bidBrowser_AfterSelectColumns);

            _bidBrowser.TreeAfterSelect += new EventHandler(_bidBrowser_TreeAfterSelect);

            // Closing the form unhides isolated elements and resets any section box, so the view
            // is not left altered.
            _form.FormClosed += new FormClosedEventHandler(_form_FormClosed);

            // Set only after the menu items exist, because syncing enables or disables them by
            // name.
            _isLoaded = true;
        }

        /// <summary>
        /// Sets the flag back on and syncs immediately, so the selection matches the rebuilt grid.
        /// Any exception is swallowed.
        /// </summary>
        private void _bidBrowser_AfterSelectColumns(object sender, EventArgs e)
        {
            try
            {
                _isLoaded = true;
                SelectElementsInProject();
            }
            catch { }
        }

        private void _bidBrowser_BeforeSelectColumns(object sender, EventArgs e)
        {
            _isLoaded = false;
        }

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                SelectElementsInProject();
            }
            catch { }
        }

        /// <summary>
        /// Does nothing until loaded. It toggles the menu for linked files and then rebuilds the
        /// selection from the grid.
        /// </summary>
        private void SelectElementsInProject()
        {
            try
            {
                if (_isLoaded)
                {
                    if (_linkedFile)
                        DisableMenuItems();
                    else
                        EnableMenuItems();

                    RetrieveSelectedRows();
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the document selection first, then gathers the elements behind the selected rows.
        /// If any gathered entry is null, or the file is linked, it disables the menu and pushes no
        /// selection, leaving the document selection empty.
        /// </summary>
        private void RetrieveSelectedRows()
        {
            _selectedElements = new List<Element>();
            try
            {
                if (_deleteCompleted)
                {
                    _uidoc.Selection.Elements.Clear();
                    
                    IEnumerable<DataGridViewCell> selectedCells = _bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>();
                    // Several selected cells in one row count once. For example, three cells
                    // spread over two rows yield two rows.
                    IEnumerable<DataGridViewRow> selectedrows = selectedCells.Select(cell => cell.OwningRow).Distinct();

                    EnableMenuItems();
                    foreach(DataGridViewRow row in selectedrows)
                    {
                        if (row.DataGridView.Columns.Contains(_objectColumnName))
                        {
                            // An Element cell is used as is, and an ElementInfoCS cell contributes
                            // its Element, which may be null.
                            if (row.Cells[_objectColumnName].Value is Element)
                                _selectedElements.Add(row.Cells[_objectColumnName].Value as Element);

                            if (row.Cells[_objectColumnName].Value is ElementInfoCS)
                                _selectedElements.Add(((ElementInfoCS)row.Cells[_objectColumnName].Value).Element);
                        }
                    }

                    // A single null entry is enough to block selecting all the others.
                    bool _hasDocElements = true;
                    foreach (Element selectedElement in _selectedElements)
                        if (selectedElement == null || _linkedFile)
                        {
                            DisableMenuItems();
                            _hasDocElements = false;
                            break;
                        }

                    if (_hasDocElements)
                        try
                        {
                            SelectionUtils.SelectElementsInDocument(_uidoc, _selectedElements, false);                           
                        }
                        catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Checking creates a new section box helper each time and unchecks the box when the helper
        /// reports it cannot create one. Unchecking resets the helper's box and refreshes the view.
        /// </summary>
        private void checkBoxDynamicSectionBox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (_checkBoxDynamicSectionBox != null)
                    if (_checkBoxDynamicSectionBox.Checked)
                    {
                        _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);           
                        if (_dynamicSectionBox.cantCreate)
                            _checkBoxDynamicSectionBox.Checked = false;

                        _dynamicSectionBoxStatus = true;
                    }
                    else
                    {
                        // Uses the helper from the last check. If none exists, the resulting
                        // exception is swallowed by the catch.
                        _dynamicSectionBox.ResetSectionBox();                   
                        _uidoc.RefreshActiveView();

                        _dynamicSectionBoxStatus = false;
                    }
            }
            catch { }
        }

        /// <summary>
        /// On tree selection with the box on, the box is fitted to the levels of the grid's
        /// elements. With it off, any earlier box is reset.
        /// </summary>
        private void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            try
            {
                if (_dynamicSectionBoxStatus)
                    _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
                else
                    if (_dynamicSectionBox != null)
                        {
                            _dynamicSectionBox.ResetSectionBox();
                            _uidoc.RefreshActiveView();
                        }
            }
            catch { }
        }

        /// <summary>
        /// Acts only when an isolation left hidden elements behind.
        /// </summary>
        private void miUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            try
            { 
                if (_hiddenElements.Size > 0)
                    UnhideHiddenElements(_hiddenElements);
            }
            catch { }
        }

        /// <summary>
        /// Public, so the cleanup can also be run without the form closing. It unhides first and
        /// then resets the section box.
        /// </summary>
        public void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            { 
                UnhideHiddenElements(_hiddenElements);
                if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the selection from the grid and isolates it in the active view. Nulls and
        /// linked-file elements are left out. An empty set still passes through, and then every
        /// hideable visible element in the view gets hidden.
        /// </summary>
        private void miIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            try
            { 
                if (_selectedElements != null)
                    _selectedElements.Clear();

                RetrieveSelectedRows();
                ElementSet elementsToIsolate = new ElementSet();
                foreach (Element element in _selectedElements)
                    if (element != null && !_linkedFile)
                        elementsToIsolate.Insert(element);
                
                InitIsolateElements(elementsToIsolate);
            }
            catch { }
        }

        private void InitIsolateElements(ElementSet elementsToIsolate)
        {
            try
            { 
                // Isolation always targets the document's active view at click time.
                Autodesk.Revit.DB.View activeView = _document.ActiveView;

                IsolateElements(elementsToIsolate, activeView);
            }
            catch { }
        }

        /// <summary>
        /// Restores any earlier isolation first, so only one isolation is active at a time. It then
        /// hides, in the view, every non-type element outside the set that can be hidden and is
        /// still visible, and records in _hiddenElements only the ones that really ended up hidden.
        /// </summary>
        private void IsolateElements( ElementSet elementsToIsolate, Autodesk.Revit.DB.View view)
        {
            SubTransaction subTransUnHide = null;
            try
            {
                if (_hiddenElements.Size > 0)
                    UnhideHiddenElements(_hiddenElements);
  
                // A SubTransaction only starts inside a Transaction already open on _document.
                // Otherwise the exception lands in the catch below.
                subTransUnHide = new SubTransaction(_document);
                if (subTransUnHide.Start().Equals(TransactionStatus.Started))
                {
                    _hiddenView = view;
                    FilteredElementCollector collector = new FilteredElementCollector(view.Document, view.Id);
                    ICollection<Element> elements = collector.WhereElementIsNotElementType().ToElements();
                    // Elements already hidden are left out, so a later unhide does not reveal what
                    // was hidden before the isolation.
                    foreach (Element elem in elements)
                        if (!elementsToIsolate.Contains(elem) && elem.CanBeHidden(view) && !elem.IsHidden(view))
                            _hiddenElements.Insert(elem);

                    try
                    {
                        ViewUtils.HideElements(view, _hiddenElements);
                    } 
                    catch(Exception e) 
                    {
                        // A hiding failure is reported in a message box, but the method carries on
                        // and keeps whatever did get hidden.
                        MessageBox.Show("ERROR: " + e.Message);  
                    }

                    // Iterates over a copied list because entries are erased from the set during
                    // the loop.
                    foreach (Element element in _hiddenElements.Cast<Element>().ToList())
                        if (!element.IsHidden(view))
                            _hiddenElements.Erase(element);

                    foreach (Element element in elementsToIsolate.Cast<Element>().ToList())
                        if (element != null && !element.IsHidden(view))
                            elementsToIsolate.Erase(element);
                }
                subTransUnHide.Commit();
                // Regenerating and refreshing make the hidden elements disappear from the view
                // right away.
                _document.Regenerate();
                _uidoc.RefreshActiveView();
            }
            catch 
            {
                // The sub-transaction is rolled back only if it is still open, which undoes any
                // hiding done before the failure.
                if (subTransUnHide.GetStatus().Equals(TransactionStatus.Started))
                        subTransUnHide.RollBack();
            }
        }

        /// <summary>
        /// Rebuilds the selection, hides the form and asks Revit to show those elements. The form
        /// is not shown again here.
        /// </summary>
        private void miShowElementById_Click(object sender, EventArgs e)
        {
            try
            { 
                RetrieveSelectedRows();
                ElementSet showElements = new ElementSet();
                foreach (Element element in _selectedElements)
                    if (element != null && !_linkedFile)
                        showElements.Insert(element);

                _form.Hide();

                _uiApp.ActiveUIDocument.ShowElements(showElements);            
            }
            catch { }
        }


        /// <summary>
        /// Only redraws the active view. It changes no elements.
        /// </summary>
        private void miRefreshView_Click(object sender, EventArgs e)
        {
            try
            {
                _uidoc.RefreshActiveView();
            }
            catch { }
        }

        /// <summary>
        /// Unhides each element still hidden in the view it was hidden in one at a time, then empties the
        /// given set, so a second call does nothing.
        /// </summary>
        private void UnhideHiddenElements(ElementSet elements)
        {
            // Unhides in _hiddenView when isolation recorded one, otherwise in the active view,
            // inside a sub-transaction on _document.
            SubTransaction subTransUnHide = null;
            try
            {
                if (elements.Size > 0)
                {
                    subTransUnHide = new SubTransaction(_document);
                    if (subTransUnHide.Start().Equals(TransactionStatus.Started))
                    {
                        foreach (Element element in elements)
                            if (element != null && element.IsHidden(_hiddenView ?? _document.ActiveView))
                            {
                                ElementSet listHiddenElements = new ElementSet();
                                listHiddenElements.Insert(element);
                                ViewUtils.UnHideElements(_hiddenView ?? _document.ActiveView, listHiddenElements);
                            }

                        // The set is emptied before commit. This is why the second call finds
                        // nothing and skips the transaction.
                        elements.Clear();

                        subTransUnHide.Commit();
                        _document.Regenerate();
                        _uidoc.RefreshActiveView();
                    }
                }
            }
            catch
            {
                if (subTransUnHide.GetStatus().Equals(TransactionStatus.Started))
                    subTransUnHide.RollBack();
            }
        }

        // ->Para cuando se vaya a cargar modelos de revit linkados
        public void DisableMenuItems()
        {
            // Looks up items by Name. If GenerateElementSelectionFunction has not run, the lookup
            // finds nothing and this throws.
            _bidBrowser.GridContextMenu.Items["menuItemRefreshView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Enabled = false;
        }

        /// <summary>
        /// Only stores the flag. It takes effect at the next selection sync or menu action.
        /// </summary>
        public void LinkedFile(bool yes)
        {
            if (yes)
                _linkedFile = true;
            else
                _linkedFile = false;
        }

        /// <summary>
        /// Same name lookups as DisableMenuItems, so it has the same precondition that the items
        /// exist.
        /// </summary>
        public void EnableMenuItems()
        {
            _bidBrowser.GridContextMenu.Items["menuItemRefreshView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Enabled = true;
        }

    }   
}
