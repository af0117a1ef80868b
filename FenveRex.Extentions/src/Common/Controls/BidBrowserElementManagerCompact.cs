/*
 * Keeps a BidBrowser grid in step with the active Revit document. Selecting grid rows selects the
 * matching elements in Revit. Context menu items refresh the view, zoom to the selected elements,
 * isolate them by hiding everything else, and unhide what the isolate step hid. A checkbox turns a
 * dynamic section box helper on and off. RetrieveSelectedRows rebuilds _selectedElements;
 * _hiddenElements and _hiddenView record what the last isolate hid and in which view, until
 * UnhideHiddenElements empties that record. A constructor or Init overload must run before
 * GenerateElementSelectionFunction, which builds the controls and hooks every event.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using Tallenex.Mui;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using System.Drawing;

using Form = System.Windows.Forms.Form;
using Panel = System.Windows.Forms.Panel;
using CheckBox = System.Windows.Forms.CheckBox;
using View = Autodesk.Revit.DB.View;

namespace FenveRex.Extentions.Common.Controls
{
    public class BidBrowserElementManagerCompact
    {
        protected BidBrowser _bidBrowser;
        /// <summary>
        /// Name of the grid column whose cell values are Element or ElementInfoCS objects; rows
        /// from a grid without this column add nothing to the selection.
        /// </summary>
        protected string _objectColumnName;
        protected UIApplication _uiApp;
        protected Document _document;
        protected UIDocument _uidoc;
        protected List<Element> _selectedElements;
        /// <summary>
        /// Elements hidden by the last isolate; UnhideHiddenElements reveals them and empties this
        /// set.
        /// </summary>
        protected ElementSet _hiddenElements;
        protected Form _form;
        /// <summary>
        /// Read by the tree selection handler to choose between boxing the selected elements'
        /// levels and resetting the section box.
        /// </summary>
        protected bool _dynamicSectionBoxStatus;
        protected CheckBox _checkBoxDynamicSectionBox;
        protected BidBrowserDynamicSectionBoxCreator _dynamicSectionBox;
        /// <summary>
        /// Checkbox position, 25,25 unless an overload passes other values; it is used only when no
        /// panel is given.
        /// </summary>
        protected int _x = 25;
        protected int _y = 25;
        /// <summary>
        /// Set through LinkedFile. While true, no element is added to the Revit selection, to
        /// ShowElements or to an isolate, and the sync step disables the menu items.
        /// </summary>
        protected bool _linkedFile;
        protected Panel _panel;
        /// <summary>
        /// Gates grid-to-Revit selection syncing. BeforeSelectColumns clears it while the grid's
        /// columns are rebuilt, and AfterSelectColumns sets it again.
        /// </summary>
        protected bool _isLoaded;
        /// <summary>
        /// View in which the last isolate hid elements, so a later unhide targets that view even if
        /// the active view has changed. While it is null, unhiding uses the active view.
        /// </summary>
        private View _hiddenView;

        #region CTORS

        /// <summary>
        /// Leaves every field unset, so a derived class must call an Init overload before
        /// GenerateElementSelectionFunction.
        /// </summary>
        public BidBrowserElementManagerCompact() { }

        /// <summary>
        /// Takes the document from the active UI document, wraps it in a new UIDocument, and finds
        /// the host form through the BidBrowser's parent control.
        /// </summary>
        public BidBrowserElementManagerCompact(BidBrowser formBidBrowser, string elementObjectColumnName, UIApplication uiApp)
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
        /// Does the same work as the three-argument constructor, for derived classes that use the
        /// parameterless constructor.
        /// </summary>
        protected void Init(BidBrowser formBidBrowser, string elementObjectColumnName, UIApplication uiApp)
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
        /// Also moves the checkbox to the given position on the form.
        /// </summary>
        public BidBrowserElementManagerCompact(BidBrowser formBidBrowser, string elementObjectColumnName, UIApplication uiApp, int dynamicSectionBoxX, int dynamicSectionBoxY)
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
        /// Places the checkbox in the given panel instead of at the _x, _y position on the form.
        /// </summary>
        public BidBrowserElementManagerCompact(BidBrowser formBidBrowser, string elementObjectColumnName, UIApplication uiApp, Panel panel)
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
        /// Takes the host form directly instead of looking it up from the BidBrowser's parent.
        /// </summary>
        public BidBrowserElementManagerCompact(Form form, BidBrowser formBidBrowser, string elementObjectColumnName, UIApplication uiApp, Panel panel)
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
        /// Does the same work as the constructor with position arguments, for derived classes.
        /// </summary>
        protected void Init(BidBrowser formBidBrowser, string elementObjectColumnName, UIApplication uiApp, int dynamicSectionBoxX, int dynamicSectionBoxY)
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

        #endregion

        /// <summary>
        /// Adds the checkbox, then appends four menu items and a separator to the grid context
        /// menu. It hooks the grid, column, tree and form events and sets _isLoaded so that
        /// selection syncing starts.
        /// </summary>
        public virtual void GenerateElementSelectionFunction()
        {
            _checkBoxDynamicSectionBox = new CheckBox();
            _checkBoxDynamicSectionBox.Name = "checkBoxDynamicSectionBox";
            _checkBoxDynamicSectionBox.Text = Localization.GetString("checkBoxDynamicSectionBox");
            _checkBoxDynamicSectionBox.AutoSize = true;

            // In a panel no Location is set, so the panel's layout decides where the checkbox
            // goes.
            if(_panel != null)
            {
                _panel.Controls.Add(_checkBoxDynamicSectionBox);
            } else
            {
                _checkBoxDynamicSectionBox.Location = new System.Drawing.Point(_x, _y);
                _form.Controls.Add(_checkBoxDynamicSectionBox);
            }

            _checkBoxDynamicSectionBox.BringToFront();

            _checkBoxDynamicSectionBox.CheckedChanged += new EventHandler(checkBoxDynamicSectionBox_CheckedChanged);

            // 4m1. Create Refresh View Item
            ToolStripMenuItem item1 = new ToolStripMenuItem();
            // This Name is the key that DisableMenuItems and EnableMenuItems use to find the item,
            // so the two must match.
            item1.Name = "miRefreshView";
            item1.Tag = "miRefreshView";
            item1.Size = new Size(203, 22);
            item1.Text = "Refresh View";
            _bidBrowser.GridContextMenu.Items.Add(item1);
            item1.Click += miRefreshView_Click;

            // 5m1. Create Separator
            ToolStripSeparator separator = new ToolStripSeparator();
            separator.Size = new Size(203, 6);
            separator.Name = "miSeparator";
            _bidBrowser.GridContextMenu.Items.Add(separator);

            // 6m1. Create Show Element By ID
            ToolStripMenuItem item2 = new ToolStripMenuItem();
            item2.Name = "miShowElementById";
            item2.Tag = "miShowElementById";
            item2.Size = new Size(203, 22);
            item2.Text = "Show Element By ID";
            _bidBrowser.GridContextMenu.Items.Add(item2);
            item2.Click += miShowElementById_Click;

            // 7m5. Create Isolate Selected Elements
            ToolStripMenuItem item3 = new ToolStripMenuItem();
            item3.Name = "miIsolateSelectedElementsInActiveView";
            item3.Tag = "miIsolateSelectedElementsInActiveView";
            item3.Size = new Size(203, 22);
            item3.Text = "Isolate Selected Elements In Active View";
            _bidBrowser.GridContextMenu.Items.Add(item3);
            item3.Click += miIsolateSelectedElementsInActiveView_Click;

            // 7m4. Create Unhide Hidden Elements
            ToolStripMenuItem item4 = new ToolStripMenuItem();
            item4.Name = "miUnhideHiddenElements";
            item4.Tag = "miUnhideHiddenElements";
            item4.Size = new Size(203, 22);
            item4.Text = "Unhide Hidden Elements";
            _bidBrowser.GridContextMenu.Items.Add(item4);
            item4.Click += miUnhideHiddenElements_Click;

            // Every change in grid selection is pushed to the Revit selection through
            // SelectElementsInProject.
            _bidBrowser.dataGridView.SelectionChanged += dataGridView_SelectionChanged;
            // These two events pause syncing while the columns are rebuilt and then sync once
            // after.
            _bidBrowser.BeforeSelectColumns += _bidBrowser_BeforeSelectColumns;
            _bidBrowser.AfterSelectColumns += _bidBrowser_AfterSelectColumns;

            _bidBrowser.TreeAfterSelect += _bidBrowser_TreeAfterSelect;
            // On close, hidden elements are restored and any section box is reset.
            _form.FormClosed += _form_FormClosed;
            _isLoaded = true;
        }

        private void _bidBrowser_AfterSelectColumns(object sender, EventArgs e)
        {
            // Sets the flag before syncing, because SelectElementsInProject does nothing while it
            // is false.
            _isLoaded = true;
            SelectElementsInProject();
        }

        private void _bidBrowser_BeforeSelectColumns(object sender, EventArgs e)
        {
            _isLoaded = false;
        }
        #region SELECTING ELEMENTS IN PROJECT

        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            SelectElementsInProject();
        }

        /// <summary>
        /// Runs only while _isLoaded is set. The menu state set here is then overwritten by
        /// RetrieveSelectedRows, which enables the items and disables them again if needed.
        /// </summary>
        private void SelectElementsInProject()
        {
            if (_isLoaded) {
                if (_linkedFile){
                    DisableMenuItems();
                } else{
                    EnableMenuItems();
                }

                RetrieveSelectedRows();
                
            }
            
        }

        /// <summary>
        /// Rebuilds _selectedElements from the grid's selected cells. An Element value is used as
        /// is and an ElementInfoCS value is unwrapped. The Revit selection is cleared first and
        /// then refilled in row order.
        /// </summary>
        private void RetrieveSelectedRows()
        {
            _selectedElements = new List<Element>();
            _uidoc.Selection.Elements.Clear();
            // Several selected cells in one row collapse to one row through Distinct; for example,
            // three cells spread over two rows give two rows.
            IEnumerable<DataGridViewRow> rows = _bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.OwningRow).Distinct();
            
            EnableMenuItems();

            foreach (DataGridViewRow row in rows)
            {
                if (row.DataGridView.Columns.Contains(_objectColumnName))
                {
                    if (row.Cells[_objectColumnName].Value is Element) { _selectedElements.Add(row.Cells[_objectColumnName].Value as Element); }
                    if (row.Cells[_objectColumnName].Value is ElementInfoCS) { _selectedElements.Add(((ElementInfoCS)row.Cells[_objectColumnName].Value).Element); }
                }
            }

            // The first null element, or a linked file, disables the menu and stops the loop.
            // Elements before it stay selected in Revit and later ones are not added; for example,
            // [A, null, B] selects only A.
            foreach (Element element in _selectedElements)
            {

                if (element == null || _linkedFile)
                {
                    DisableMenuItems();
                    break;
                }
                if ((element != null) && !_linkedFile) { _uidoc.Selection.Elements.Add(element); }
            }
        }

        #endregion

        #region DYNAMIC SECTION BOX

        /// <summary>
        /// Checking the box creates the helper for _uidoc. If the helper reports cantCreate, the
        /// box is unchecked again, which re-enters this handler through the else branch and resets
        /// the helper just made. Unchecking resets the section box and refreshes the view.
        /// </summary>
        private void checkBoxDynamicSectionBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_checkBoxDynamicSectionBox != null)
            {
                if (_checkBoxDynamicSectionBox.Checked)
                {
                    _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);   
                    if( _dynamicSectionBox.cantCreate){
                        _checkBoxDynamicSectionBox.Checked = false;
                    }
                    _dynamicSectionBoxStatus = true;
                }
                else
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                    _dynamicSectionBoxStatus = false;
                }
            }
        }

        #endregion

        #region EVENT HANDLING

        /// <summary>
        /// When a tree node is selected and the dynamic box is on, the section box is fitted to the
        /// levels of the elements in the grid. Otherwise any existing box is reset.
        /// </summary>
        private void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            if (_dynamicSectionBoxStatus)
            {
                _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
            }
            else
            {
                if (_dynamicSectionBox != null)
                {
                    _dynamicSectionBox.ResetSectionBox();
                    _uidoc.RefreshActiveView();
                }
            }
        }


        private void miUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            if (_hiddenElements.Size > 0)
            {
                UnhideHiddenElements(_hiddenElements);
            }
        }

        /// <summary>
        /// UnhideHiddenElements does nothing itself when the set is empty, so no size check is
        /// needed here.
        /// </summary>
        private void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            UnhideHiddenElements(_hiddenElements);
            if (_dynamicSectionBox != null)
            {
                _dynamicSectionBox.ResetSectionBox();
                _uidoc.RefreshActiveView();
            }
        }

        #endregion

        #region ISOLATE SELECTED ELEMENTS

        private void miIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            // _selectedElements is null until
            // RetrieveSelectedRows is first called.
            if (_selectedElements != null) { _selectedElements.Clear(); }
            // Reads the grid again instead of trusting _selectedElements, so the isolate always
            // matches the rows selected now.
            RetrieveSelectedRows();
            ElementSet elementsToIsolate = new ElementSet();

            foreach (Element element in _selectedElements)
            {
                if ((element != null) && !_linkedFile) { elementsToIsolate.Insert(element); }
            }

            // Isolation always targets the document's active view.
            InitIsolateElements(elementsToIsolate);
        }

        private void InitIsolateElements(ElementSet elementsToIsolate)
        {
            View activeView = _document.ActiveView;
            IsolateElements(elementsToIsolate, activeView);
        }

        /// <summary>
        /// Restores any earlier isolate first, so only one isolate is recorded at a time. Inside a
        /// SubTransaction it records every non-type element in the view that is not in the set, can
        /// be hidden, and is not already hidden, then hides them as one batch.
        /// </summary>
        private void IsolateElements(ElementSet elementsToIsolate, View view)
        {
            //First of all unhide hidden elements list
            if (_hiddenElements.Size > 0)
            {
                UnhideHiddenElements(_hiddenElements);
            }

            // Create a SubTransaction
            SubTransaction t = new SubTransaction(_document);
            // Start the SubTransaction
            if (t.Start() == TransactionStatus.Started)
            {
                // Recorded so that a later unhide works on this view even after the user switches
                // views.
                _hiddenView = view;
                //First of all collect all element in active view
                FilteredElementCollector collector = (new FilteredElementCollector(view.Document, view.Id));
                ICollection<Element> elements = collector.WhereElementIsNotElementType().ToElements();
                
               // Elements already hidden stay out of the record, so unhiding later does not reveal
               // things that were hidden before the isolate.
               foreach(Element e in elements)
                {
                    //If selected element collection contains element go forward and check hidden proprty, else hide element
                    if (!elementsToIsolate.Contains(e) && e.CanBeHidden(view) && !e.IsHidden(view))
                    {
                        _hiddenElements.Insert(e);
                    }
                }

                // Then hide unselected elements in active view
                try
                {
                    // A failure here is shown in a message box, and the pruning loop below then
                    // keeps only the elements that really are hidden.
                    ViewUtils.HideElements(view, _hiddenElements);
                }
                catch(Exception ex)
                {
                    MessageBox.Show("ERROR: " + ex.Message);
                }
                

                //Check if element is hidden and if not delete it from hiddenElements collection
                foreach (Element e in _hiddenElements.Cast<Element>().ToList())
                {
                    if (!e.IsHidden(view))
                    {
                        _hiddenElements.Erase(e);
                    }
                }

                //Erace from selected elements collection element, that is not hidden
                foreach (Element e in elementsToIsolate.Cast<Element>().ToList())
                {
                    if ((e != null) && !e.IsHidden(view))
                    {
                        elementsToIsolate.Erase(e);
                    }
                }
            }

            // Commit the SubTransaction
            t.Commit();

            // Regenerates the document and refreshes the view so the result shows at once.
            _document.Regenerate();
            _uidoc.RefreshActiveView();
        }

        #endregion

        #region SHOW ELEMENT BY ID CONTEXT MENU ITEM

        /// <summary>
        /// Rebuilds the selection from the grid, hides the browser form so the Revit view is
        /// visible, then asks Revit to show the collected elements.
        /// </summary>
        private void miShowElementById_Click(object sender, EventArgs e)
        {
            RetrieveSelectedRows();
            ElementSet elements = new ElementSet();

            foreach (Element element in _selectedElements)
            {
                if ((element != null) && !_linkedFile) { elements.Insert(element); }
            }
            
            _form.Hide();
            _uiApp.ActiveUIDocument.ShowElements(elements);
        }

        private void miRefreshView_Click(object sender, EventArgs e)
        {
            _uidoc.RefreshActiveView();
        }

        #endregion
        #region HIDING ELEMENTS

        /// <summary>
        /// Unhides one element at a time, and only those still hidden in the view they were hidden in. The
        /// passed set is then cleared; callers pass _hiddenElements, so that record is emptied too.
        /// </summary>
        private void UnhideHiddenElements(ElementSet elements)
        {
            if (elements.Size > 0)
            {
                SubTransaction t = new SubTransaction(_document);
                // Start the SubTransaction
                if (t.Start() == TransactionStatus.Started)
                {
                    foreach (Element element in elements)
                    {
                        // Checks each element against _hiddenView, or the active view when no
                        // isolate has run, so that only elements still hidden are unhidden, one at
                        // a time.
                        if ((element != null) && element.IsHidden(_hiddenView ?? _document.ActiveView))
                        {
                            ElementSet e = new ElementSet();
                            e.Insert(element);
                            ViewUtils.UnHideElements(_hiddenView ?? _document.ActiveView, e);
                        }
                    }

                    elements.Clear();
                    t.Commit();
                    
                    // Regeneration and refresh happen only when the SubTransaction started.
                    _document.Regenerate();
                    _uidoc.RefreshActiveView();
                }
            }
        }

        #endregion

        //Disable Menu Items
        public void DisableMenuItems()
        {
            // Looks the items up by Name, so GenerateElementSelectionFunction must have run first;
            // otherwise the indexer returns null and setting Enabled fails.
            _bidBrowser.GridContextMenu.Items["miRefreshView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["miShowElementById"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["miIsolateSelectedElementsInActiveView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["miUnhideHiddenElements"].Enabled = false;
        }

        public void LinkedFile(bool yes)
        {
            // The new flag takes effect at the next selection sync.
            if (yes){
                _linkedFile = true;
            }
            else { _linkedFile = false; }
        }

        //Enable Menu Items
        public void EnableMenuItems()
        {
            // Uses the same Name keys as DisableMenuItems.
            _bidBrowser.GridContextMenu.Items["miRefreshView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["miShowElementById"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["miIsolateSelectedElementsInActiveView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["miUnhideHiddenElements"].Enabled = true;
        }
    }
}
