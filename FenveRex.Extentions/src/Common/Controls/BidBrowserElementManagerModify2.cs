using System;
using System.Windows.Forms;
using System.Collections.Generic;
using NordeMex.ElementExtentions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;
using System.Linq;
using Tallenex.Mui;
using Panel = System.Windows.Forms.Panel;
using View = Autodesk.Revit.DB.View;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Class for loading existing selection events on the project to the <see cref="BidBrowser"/>.
    /// </summary>
    public class BidBrowserElementManagerModify2
    {
        /// <summary>
        /// Instance of <see cref="BidBrowser"/>.
        /// </summary>
        protected BidBrowserModify2 _bidBrowser;

        /// <summary>
        /// String of the column name containing <see cref="Element"/> objects.
        /// </summary>
        protected string _objectColumnName;

        /// <summary>
        /// Instance of <see cref="UIApplication"/>.
        /// </summary>
        protected UIApplication _uiApp;

        /// <summary>
        /// Instance of <see cref="Document"/>.
        /// </summary>
        protected Document _document;

        /// <summary>
        /// Instance of <see cref="UIDocument"/>.
        /// </summary>
        protected UIDocument _uidoc;

        /// <summary>
        /// List of selected Revit <see cref="Element"/> objects.
        /// </summary>
        protected List<Element> _selectedElements;

        /// <summary>
        /// List of hidden Revit <see cref="Element"/> objects.
        /// </summary>
        protected ElementSet _hiddenElements;
        private View _hiddenView;

        /// <summary>
        /// Is the parent form a modeless form
        /// </summary>
        public bool _modellesForm;

        /// <summary>
        /// Form from which this class was instantiated
        /// </summary>
        protected Form _form;


        /// <summary>
        /// Status of the dynamic section box checkbox in the <see cref="BidBrowser"/>.
        /// </summary>
        protected bool _dynamicSectionBoxStatus;

        /// <summary>
        /// Instance of the <see cref="System.Windows.Forms.CheckBox"/> control for the dynamic section box in the <see cref="BidBrowser"/>.
        /// </summary>
        protected CheckBox _checkBoxDynamicSectionBox;

        /// <summary>
        /// Instance of the <see cref="System.Windows.Forms.CheckBox"/> control for the dynamic section box in the <see cref="BidBrowser"/>.
        /// </summary>
		public CheckBox CheckBoxDynamicSectionBox
        {
            get
            {
                return _checkBoxDynamicSectionBox;
            }
        }


        /// <summary>
        /// Instance of the <see cref="BidBrowserDynamicSectionBoxCreator"/> class
        /// </summary>
        protected BidBrowserDynamicSectionBoxCreator _dynamicSectionBox;

        /// <summary>
        /// If revit element is from linked file
        /// </summary>
        protected bool _linkedFile;

        /// <summary>
        /// To put the button at some intended point
        /// </summary>
        protected Panel _panel;

        /// <summary>
        /// Panel that holds the dynamic section box checkbox
        /// </summary>
        public Panel PanelForDynamicSectionBox
        {
            get
            {
                return _panel;
            }
            set
            {
                _panel = value;
            }
        }

        /// <summary>
        /// This is the default checkbox position used when no panel is given. It has no effect once
        /// a panel is set.
        /// </summary>
        protected int _x = 25;

        protected int _y = 25;

        /// <summary>
        /// Is Load of the form executed
        /// </summary>
        public bool _isLoaded;
        /// <summary>
        /// Other code clears this flag during a delete. That pauses the selection sync and the
        /// section-box refit.
        /// </summary>
        public bool _deleteCompleted = true;
        private String checkStateSavingCode = "DynamicSectionBoxChecked";
        private static System.Collections.Generic.Dictionary<string, bool> _dynCheckboxpersistance;
        /// <summary>
        /// The dictionary is static, so saved values last for as long as the AppDomain runs and are
        /// shared by every instance. The key is the component name, so each form keeps one value.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, bool> DynCheckboxpersistance
        {
            get
            {
                // The dictionary is created lazily, without locking, so it assumes access from the
                // UI thread only.
                if (_dynCheckboxpersistance == null)
                {
                    _dynCheckboxpersistance = new System.Collections.Generic.Dictionary<string, bool>();
                }
                return BidBrowserElementManagerModify2._dynCheckboxpersistance;
            }
        }

        public void GetDynamicSectionBoxSessionValue()
        {
            try
            {
                bool value = false;
                string formName = ConfigAppDomain.GetComponentName();

                if (BidBrowserElementManagerModify2.DynCheckboxpersistance.ContainsKey(formName))
                {
                    value = BidBrowserElementManagerModify2.DynCheckboxpersistance[formName];
                }
                // Only a saved true is applied. A stored false, or no entry at all, leaves the
                // checkbox at its current state and does not raise CheckedChanged.
                if (value)
                {
                    CheckBoxDynamicSectionBox.Checked = value;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is true once a value has been saved for the current component during this session,
        /// whether that value was checked or unchecked.
        /// </summary>
        public bool IsDynamicSectionBoxSessionValueAvailable()
        {

            try
            {
                string formName = ConfigAppDomain.GetComponentName();
                if (BidBrowserElementManagerModify2.DynCheckboxpersistance.ContainsKey(formName))
                {

                    return true;

                }
            }
            catch
            {
            }
            return false;


        }
        public void SetDynamicSectionBoxSessionValue()
        {

            try
            {

                string formName = ConfigAppDomain.GetComponentName();
                // Writes go through the key check so that closing the same form again overwrites
                // the value instead of throwing on a duplicate key.
                if (BidBrowserElementManagerModify2.DynCheckboxpersistance.ContainsKey(formName))
                {
                    BidBrowserElementManagerModify2.DynCheckboxpersistance[formName] = CheckBoxDynamicSectionBox.Checked;

                    return;

                }
                else
                {
                    BidBrowserElementManagerModify2.DynCheckboxpersistance.Add(formName, CheckBoxDynamicSectionBox.Checked);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Constructor for an instance of the <see cref="BidBrowserElementManager"/> class.
        /// </summary>
        /// <param name="formBidBrowser">Instance of <see cref="BidBrowser"/></param>
        /// <param name="elementObjectColumnName">String of the column name containing <see cref="Element"/> objects</param>
        /// <param name="uiApp">Instance of <see cref="UIApplication"/></param>
        public BidBrowserElementManagerModify2(BidBrowserModify2 formBidBrowser, String elementObjectColumnName, UIApplication uiApp)
        {
            _objectColumnName = elementObjectColumnName;
            _uiApp = uiApp;
            _bidBrowser = formBidBrowser;
            _document = _uiApp.ActiveUIDocument.Document;
            // A new UIDocument is made for the active document, so the view actions here always
            // target the document that was active at construction.
            _uidoc = new UIDocument(_document);
            _hiddenElements = new ElementSet();
            // The owning form is found through the browser's parent, so the browser must already
            // be placed on a form. The constructor that takes a Form skips this lookup.
            _form = _bidBrowser.Parent.FindForm();
        }

        /// <summary>
        /// Constructor for an instance of the <see cref="BidBrowserElementManager"/> class.
        /// </summary>
        /// <param name="formBidBrowser">Instance of <see cref="BidBrowser"/></param>
        /// <param name="elementObjectColumnName">String of the column name containing <see cref="Element"/> objects</param>
        /// <param name="uiApp">Instance of <see cref="UIApplication"/></param>
        protected void Init(BidBrowserModify2 formBidBrowser, String elementObjectColumnName, UIApplication uiApp)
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
        /// Constructor for an instance of the <see cref="BidBrowserElementManager"/> class incorporating the dynamic section box.
        /// </summary>
        /// <param name="formBidBrowser">Instance of <see cref="BidBrowser"/></param>
        /// <param name="elementObjectColumnName">String of the column name containing <see cref="Element"/> objects</param>
        /// <param name="uiApp">Instance of <see cref="UIApplication"/></param>
        /// <param name="dynamicSectionBoxX">X-Coordinate of the dynamic section box</param>
        /// <param name="dynamicSectionBoxY">Y-Coordinate of the dynamic section box</param>
        public BidBrowserElementManagerModify2(BidBrowserModify2 formBidBrowser, String elementObjectColumnName, UIApplication uiApp, int dynamicSectionBoxX, int dynamicSectionBoxY)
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
        /// Constructor for an instance of the <see cref="BidBrowserElementManager"/> class incorporating the dynamic section box with a panel.
        /// </summary>
        /// <param name="formBidBrowser">Instance of <see cref="BidBrowser"/></param>
        /// <param name="elementObjectColumnName">String of the column name containing <see cref="Element"/> objects</param>
        /// <param name="uiApp">Instance of <see cref="UIApplication"/></param>
        /// <param name="panel">Instance of <see cref="Panel"/></param>
        public BidBrowserElementManagerModify2(BidBrowserModify2 formBidBrowser, String elementObjectColumnName, UIApplication uiApp, Panel panel)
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
        /// Constructor for an instance of the <see cref="BidBrowserElementManager"/> class incorporating the dynamic section box with a panel.
        /// </summary>
        /// <param name="formBidBrowser">Instance of <see cref="BidBrowser"/></param>
        /// <param name="elementObjectColumnName">String of the column name containing <see cref="Element"/> objects</param>
        /// <param name="uiApp">Instance of <see cref="UIApplication"/></param>
        /// <param name="panel">Instance of <see cref="Panel"/></param>
        public BidBrowserElementManagerModify2(Form form, BidBrowserModify2 formBidBrowser, String elementObjectColumnName, UIApplication uiApp, Panel panel)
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
        /// Constructor for an instance of the <see cref="BidBrowserElementManager"/> class incorporating the dynamic section box.
        /// </summary>
        /// <param name="formBidBrowser">Instance of <see cref="BidBrowser"/></param>
        /// <param name="elementObjectColumnName">String of the column name containing <see cref="Element"/> objects</param>
        /// <param name="uiApp">Instance of <see cref="UIApplication"/></param>
        /// <param name="dynamicSectionBoxX">X-Coordinate of the dynamic section box</param>
        /// <param name="dynamicSectionBoxY">Y-Coordinate of the dynamic section box</param>
        protected void Init(BidBrowserModify2 formBidBrowser, String elementObjectColumnName, UIApplication uiApp, int dynamicSectionBoxX, int dynamicSectionBoxY)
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
        /// Generate the element selection functionality for the form.
        /// </summary>
        public virtual void GenerateElementSelectionFunction()
        {
            // Generate and display a checkBox to control the dynamic section box
            _checkBoxDynamicSectionBox = new CheckBox();
            _checkBoxDynamicSectionBox.Name = "checkBoxDynamicSectionBox";
            _checkBoxDynamicSectionBox.Text = Localization.GetString("checkBoxDynamicSectionBox");
            _checkBoxDynamicSectionBox.AutoSize = true;
            // When a panel is given, the checkbox is added there with no explicit location.
            // Otherwise it is placed on the form at (_x, _y).
            if (_panel != null)
            {
                _panel.Controls.Add(_checkBoxDynamicSectionBox);
            }
            else
            {
                _checkBoxDynamicSectionBox.Location = new System.Drawing.Point(_x, _y);
                _form.Controls.Add(_checkBoxDynamicSectionBox);
            }
            _checkBoxDynamicSectionBox.BringToFront();
            _checkBoxDynamicSectionBox.CheckedChanged += new EventHandler(checkBoxDynamicSectionBox_CheckedChanged);

            // Context Menu Items
            ToolStripSeparator miSeparator = new ToolStripSeparator();
            // The menu item names below are the keys that EnableMenuItems and DisableMenuItems use
            // to look items up. Renaming one breaks those lookups.
            miSeparator.Size = new System.Drawing.Size(203, 6);
            miSeparator.Name = "miSeparator";
            _bidBrowser.GridContextMenu.Items.Add(miSeparator);


            // Add Refresh menu item to the _bidBrowser context menu
            ToolStripMenuItem miRefresh = new ToolStripMenuItem();
            miRefresh.Name = "menuItemRefreshView";
            miRefresh.Tag = "menuItemRefreshView";
            miRefresh.Size = new System.Drawing.Size(203, 22);
            miRefresh.Text = Localization.GetString("menuItemRefreshView");
            _bidBrowser.GridContextMenu.Items.Add(miRefresh);
            miRefresh.Click += new EventHandler(miRefreshView_Click);

            // Add ShowById item to the _bidBrowser context menu
            ToolStripMenuItem miShowElementById = new ToolStripMenuItem();
            miShowElementById.Name = "menuItemShowElementById";
            miShowElementById.Tag = "menuItemShowElementById";
            miShowElementById.Size = new System.Drawing.Size(203, 22);
            miShowElementById.Text = Localization.GetString("menuItemShowElementById");
            _bidBrowser.GridContextMenu.Items.Add(miShowElementById);
            miShowElementById.Click += new EventHandler(miShowElementById_Click);

            // Add Isolate Selected menu item to the _bidBrowser context menu
            ToolStripMenuItem miIsolateSelectedElementsInActiveView = new ToolStripMenuItem();
            miIsolateSelectedElementsInActiveView.Name = "menuItemIsolateSelectedElementsInActiveView";
            miIsolateSelectedElementsInActiveView.Tag = "menuItemIsolateSelectedElementsInActiveView";
            miIsolateSelectedElementsInActiveView.Size = new System.Drawing.Size(203, 22);
            miIsolateSelectedElementsInActiveView.Text = Localization.GetString("menuItemIsolateSelectedElementsInActiveView");
            _bidBrowser.GridContextMenu.Items.Add(miIsolateSelectedElementsInActiveView);
            miIsolateSelectedElementsInActiveView.Click += new EventHandler(miIsolateSelectedElementsInActiveView_Click);

            // Add Unhide menu item to the _bidBrowser context menu
            ToolStripMenuItem miUnhideHiddenElements = new ToolStripMenuItem();
            miUnhideHiddenElements.Name = "menuItemUnhideHiddenElements";
            miUnhideHiddenElements.Tag = "menuItemUnhideHiddenElements";
            miUnhideHiddenElements.Size = new System.Drawing.Size(203, 22);
            miUnhideHiddenElements.Text = Localization.GetString("menuItemUnhideHiddenElements");
            _bidBrowser.GridContextMenu.Items.Add(miUnhideHiddenElements);
            miUnhideHiddenElements.Click += new EventHandler(miUnhideHiddenElements_Click);

            // Assign Events
            _bidBrowser.dataGridView.SelectionChanged += new EventHandler(dataGridView_SelectionChanged);
            _bidBrowser.BeforeSelectColumns += new EventHandler(_bidBrowser_BeforeSelectColumns);
            _bidBrowser.AfterSelectColumns += new EventHandler(_bidBrowser_AfterSelectColumns);
            _bidBrowser.TreeAfterSelect += new EventHandler(_bidBrowser_TreeAfterSelect);

            try
            {
                // This flag decides in _form_FormClosed whether the checkbox state is saved.
                if (_form != null && _form.Modal != true) _modellesForm = true;
            }
            catch
            {
            }

            // _form must be non-null here. The check above only guards the flag, and this line
            // throws if the form was not found.
            _form.FormClosed += new FormClosedEventHandler(_form_FormClosed);
            _isLoaded = true;
            // This runs last, after the handler is attached. A saved true value then sets Checked
            // and builds the section box right away.
            GetDynamicSectionBoxSessionValue();
        }

        /// <summary>
        /// Fires after the selected columns have been made visible in the DataGridView, marking the form as done loading
        /// and calling the SelectElementsInProject function to initialize the context menu state and any selected elements in Revit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void _bidBrowser_AfterSelectColumns(object sender, EventArgs e)
        {

            try
            {
                _isLoaded = true;
                // The selection is synced once the columns are visible, because SelectionChanged
                // events during the column change were ignored.
                SelectElementsInProject(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fires before the selected columns are made visible in the DataGridView, marking the form to remove the
        /// SelectionChanged event handler to avoid the additional SelectionChanged firing as columns are made visible.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _bidBrowser_BeforeSelectColumns(object sender, EventArgs e)
        {
            // This suppresses the SelectionChanged handling until AfterSelectColumns sets the flag
            // again.
            _isLoaded = false;

        }

        /// <summary>
        /// Fires when the selected cells in the DataGridView have changed, calling the SelectElementsInProject
        /// function to manage the selected elements and context menu state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                SelectElementsInProject(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Select elements in the Revit document
        /// bool to refresh view after selection if true
        /// </summary>
        /// <param name="refresh"></param>
        /// 
        public void SelectElementsInProject(bool refresh = false)
        {

            try
            {
                // _isLoaded is false between BeforeSelectColumns and AfterSelectColumns. Grid
                // selection changes that fire while columns are being shown are ignored.
                if (_isLoaded)
                {
                    if (_linkedFile) { DisableMenuItems(); }
                    else { EnableMenuItems(); }
                    RetrieveSelectedRows();

                    if (refresh)
                    {
                        if (_uidoc != null)
                            _uidoc.RefreshActiveView();

                    }
                }
            }
            catch
            {
            }
        }

        public virtual void ManageSelectedElements(List<Element> elements, bool enableMenu)
        {
            // Instantiate a new List with the name _selectedElements 
            _selectedElements = new List<Element>();

            try
            {
                // Clear the selection in the Revit UI
                _uidoc.Selection.Elements.Clear();
                // The flag is inverted on purpose: passing true disables the menu and passing
                // false enables it.
                if (!enableMenu) { EnableMenuItems(); }
                else { DisableMenuItems(); }
                // A null or empty list leaves the Revit selection cleared and the new
                // _selectedElements empty.
                if (elements != null && elements.Count > 0)
                {
                    foreach (Element element in elements)
                    {
                        try
                        {
                            // Check if element is valid
                            ElementId elementID = element.Id;
                            {
                                _selectedElements.Add(element);
                                // The whole accumulated list is sent again after each add. An
                                // element whose Id read throws is skipped, and the selection still
                                // holds the earlier valid ones.
                                SelectionUtils.SelectElementsInDocument(_uidoc, _selectedElements, false);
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
        /// Search for the elements corresponding to the selected data grid view rows and select them in the Revit document.
        /// </summary>
        /// 

        public virtual void RetrieveSelectedRows()
        {
            // Instantiate a new List with the name _selectedElements to hold the elements corresponding to the selected rows.
            _selectedElements = new List<Element>();

            try
            {
                // While a delete is still running, this method does nothing beyond clearing
                // _selectedElements at the start. The Revit selection is not touched.
                if (_deleteCompleted == true)
                {
                    _selectedElements = new List<Element>();
                    _uidoc.Selection.Elements.Clear();
                    // Fetch all of the selected cells in the DataGridView and limit them to only one cell per row.
                    // Adapted from http://stackoverflow.com/questions/13089335/select-one-cell-per-row-in-a-datagridview.

                    var selectedRows = from DataGridViewCell cell in _bidBrowser.dataGridView.SelectedCells
                                       select cell.OwningRow;



                    var uniqueRows = selectedRows.Distinct();
                    // If links are full open, reenable menu item;
                    EnableMenuItems();


                    // Iterate through each distinct row in the DataGridView.
                    bool _elementIsLinked = false;

                    foreach (DataGridViewRow row in uniqueRows)
                    {
                        // Check if the DataGridView contains the supplied _objectColumnName.
                        if (row.DataGridView.Columns.Contains(_objectColumnName))
                        {
                            // Check if the row's _objectColumnName cell value is an Element

                            if (row.Cells[_objectColumnName].Value is Element)
                            {
                                // Cast the cell's value as an Element and store it in a new Element object called element
                                Element element = row.Cells[_objectColumnName].Value as Element;
                                // Rows whose element comes from a linked document are left out of
                                // the selection. One such row is enough to flag the whole
                                // selection so the menu gets disabled.
                                if (!DocumentUtils.IsElementLinked(element, _uidoc))
                                {
                                    _selectedElements.Add(element);
                                }
                                else
                                {
                                    _elementIsLinked = true;
                                }

                            }

                            // Check if the row's _objectColumnName cell value is an <see cref="ElementInfo"/>,
                            // then check to make sure that the object is not a read-only
                            // parameter and store as an Element in _selectedElements.
                            if (row.Cells[_objectColumnName].Value is ElementInfoCS)
                            {
                                ElementInfoCS ElementInfo = (ElementInfoCS)row.Cells[_objectColumnName].Value;
                                if (ElementInfo.ReadOnly != true)
                                {
                                    Element element = ElementInfo.Element;
                                    if (element != null)
                                    {
                                        _selectedElements.Add(ElementInfo.Element);
                                    }
                                    else
                                    {
                                        // When an ElementInfoCS has no Element, it is treated the
                                        // same as a linked element. That disables the menu instead
                                        // of failing.
                                        _elementIsLinked = true;
                                    }
                                }
                                else
                                {
                                    // Read-only entries are never selected. They also disable the
                                    // menu, just as linked elements do.
                                    _elementIsLinked = true;
                                }
                            }
                        }
                        // Check if any selected element if from Linked Document 
                        if (_elementIsLinked)
                        {
                            DisableMenuItems();
                        }
                    }

                    List<Element> elements = new List<Element>();
                    foreach (Element ele in _selectedElements)
                    {
                        // When the linked-file flag is set, or the list holds a null, the loop
                        // stops and no element after that point is added.
                        if (ele == null || _linkedFile == true)
                        {
                            DisableMenuItems();
                            break;
                        }
                        if (ele != null && _linkedFile != true)
                        {
                            bool valid = true;
                            try
                            {
                                // Reading Id is the only validity test here. An element whose read
                                // throws, such as one deleted since the grid was filled, is
                                // dropped quietly.
                                ElementId ElementID = ele.Id;
                            }
                            catch
                            {
                                valid = false;
                            }
                            if (valid)
                            {
                                elements.Add(ele);
                            }


                        }

                    }
                    try
                    {

                        if (elements != null)
                        {
                            if (elements.Count > 0)
                            {
                                // When every row is filtered out, no selection call is made. The
                                // Revit selection stays cleared.
                                SelectionUtils.SelectElementsInDocument(_uidoc, elements, false);
                                elements = null;
                                try
                                {
                                    _uidoc.RefreshActiveView();
                                }
                                catch
                                { }
                            }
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
        /// Handle the CheckedChanged event of the dynamic section box control of the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void checkBoxDynamicSectionBox_CheckedChanged(object sender, EventArgs e)
        {
            CreateDynamicSectionBox();
        }

        /// <summary>
        /// Create dynamic section box
        /// </summary>

        public virtual void CreateDynamicSectionBox()
        {
            try
            {
                // Check if the checkBox has been initialized and assign its Checked status to _dynamicSectionBoxStatus.
                if (_checkBoxDynamicSectionBox != null)
                {
                    if (_checkBoxDynamicSectionBox.Checked)
                    {
                        _dynamicSectionBox = new BidBrowserDynamicSectionBoxCreator(_uidoc);
                        // The creator can report that it cannot build a box, and then the checkbox
                        // is cleared. That change fires CheckedChanged again and runs the
                        // unchecked branch before the status is set to true below.
                        if (_dynamicSectionBox.cantCreate) _checkBoxDynamicSectionBox.Checked = false;

                        _dynamicSectionBoxStatus = true;
                        try
                        {

                            // An empty tree leaves nothing for the box to follow, so the checkbox
                            // is turned off again at once.
                            if (_bidBrowser != null && _bidBrowser.TreeView != null && _bidBrowser.TreeView.Nodes != null && _bidBrowser.TreeView.Nodes.Count == 0)
                            {
                                _checkBoxDynamicSectionBox.Checked = false;

                            }

                        }
                        catch
                        {
                        }

                    }
                    else
                    {
                        // This assumes a creator was built by an earlier check. Unchecking before
                        // any creator exists throws, and the outer catch swallows it.
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                        _dynamicSectionBoxStatus = false;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Handle the AfterSelect event of the project browser or <see cref="BidBrowser"/> tree.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            try
            {
                // When the section box is active, it is fitted to the grid's elements. When it is
                // not active, any box left from earlier is reset so the view is not clipped.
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
            catch
            {

            }
        }

        public virtual void _bidBrowser_ElementAfterSelect(List<Element> elements)
        {
            try
            {
                if (_dynamicSectionBoxStatus)
                {
                    // While a delete is still running, the box is not refitted. This avoids
                    // reading elements that may already be gone.
                    if (_deleteCompleted)
                    {
                        try
                        {
                            // Linked elements are taken out of the caller's list in place. The
                            // caller sees the shorter list afterwards.
                            elements.RemoveAll(x => DocumentUtils.IsElementLinked(x, _uidoc));
                        }
                        catch
                        { }
                        _dynamicSectionBox.BoxSelectedElements(elements, _document);

                    }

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
            catch
            {
            }




        }
        public void ResetDynamicSectionBox()
        {
            try
            {
                if (_dynamicSectionBox != null)
                {

                    _dynamicSectionBox.ResetSectionBox();

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="linkedElement"></param>
        /// <param name="host"></param>
        /// <param name="point"></param>
        /// <param name="level"></param>
        public virtual void _bidBrowser_ElementAfterSelectCutOpeningLinked(Element linkedElement, Element host, XYZ point, Level level = null)
        {

        }

        /// <summary>
        /// Handle the user selecting Unhide from the context menu control of the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miUnhideHiddenElements_Click(object sender, EventArgs e)
        {
            UnhideHiddenElemens();
        }

        /// <summary>
        /// Unhide elements as a result of 
        /// other operations made previously
        /// on BidBrowser
        /// </summary>
        public void UnhideHiddenElemens()
        {
            try
            {
                // With nothing tracked, no sub-transaction is started.
                if (_hiddenElements.Size > 0) { UnhideHiddenElements(_hiddenElements); }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handle the FormClosed event of the form.
        /// Incoperate the logic normally found in _peojectBrowserManager.FormClosed() here.
        /// - Forms which do not share the UIApplication, but adopts the BidBrowser should 
        /// override this method and place the logic here.
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void _form_FormClosed(object sender, FormClosedEventArgs e)
        {
            bool process = true;
            try
            {
                // The checkbox state is saved for the session only for a modeless form, or for a
                // modal one closed with OK. A cancelled dialog keeps the value saved earlier.
                if ((sender as Form).DialogResult == DialogResult.OK || _modellesForm == true)
                {
                    try
                    {
                        SetDynamicSectionBoxSessionValue();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            try
            {
                // Hidden elements are always restored and the section box reset on close, whatever
                // the dialog result, so the view does not stay changed.
                if (process)
                {
                    // Execute process like: Unhiding , ResetBox,..
                    UnhideHiddenElements(_hiddenElements);
                    if (_dynamicSectionBox != null)
                    {
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                    }
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// Handle the user selecting Isolate Elements from the context menu control of the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void miIsolateSelectedElementsInActiveView_Click(object sender, EventArgs e)
        {
            IsoleteSelectedElementsInDataGrid();
        }

        /// <summary>
        /// Isoleate Selected Elements in form.
        /// </summary>
        public void IsoleteSelectedElementsInDataGrid()
        {
            try
            {
                // The clear only matters if RetrieveSelectedRows returns early. In that case
                // nothing stays selected from before, so nothing gets isolated.
                if (_selectedElements != null) { _selectedElements.Clear(); }
                RetrieveSelectedRows();
                ElementSet elementsToIsolate = new ElementSet();
                foreach (Element element in _selectedElements)
                {
                    if (element != null && _linkedFile != true)
                    {
                        elementsToIsolate.Insert(element);
                    }
                }


                // An empty result leaves the view unchanged. No earlier isolation is undone.
                if (elementsToIsolate != null)
                {
                    if (elementsToIsolate.Size > 0)
                    {
                        InitIsolateElements(elementsToIsolate);
                    }
                }
            }
            catch
            {
            }
        }




        public virtual void InitIsolateElements(ElementSet elementsToIsolate)
        {
            try
            {
                // Initialize the Revit Document and View <see cref="Element"/> objects.
                View view = _document.ActiveView;
                IsolateElements(elementsToIsolate, view);
            }

            catch
            { }

        }


        /// <summary>
        /// Hide all model elements which are not in the elementsToIsolate <see cref="ElementSet"/>.
        /// </summary>
        /// <param name="elementsToIsolate"><see cref="ElementSet"/> containing the Revit elements to be isolated.</param>
        /// <param name="view">Revit <see cref="View"/> where to insolate element</param>
        /// 
        public virtual void IsolateElements(ElementSet elementsToIsolate, View view)
        {
            SubTransaction subTransationIsolate = null;
            try
            {
                // Any earlier isolation is undone first. Hidden sets from two isolations would
                // otherwise pile up, and the second isolation would hide what the first one left
                // visible.
                if (_hiddenElements.Size > 0) { UnhideHiddenElements(_hiddenElements); }


                subTransationIsolate = new SubTransaction(_document);
                if (subTransationIsolate.Start() == TransactionStatus.Started)
                {
                    _hiddenView = view;
                    FilteredElementCollector viewElementCollector = new FilteredElementCollector(view.Document, view.Id);
                    ICollection<Element> viewElements = viewElementCollector.WhereElementIsNotElementType().ToElements();

                    // Itereate each viewModel in the viewModels collection
                    foreach (Element viewElement in viewElements)
                    {
                        // The filter skips elements the user picked, elements the view cannot
                        // hide, and elements that are already hidden. As a result, unhiding later
                        // brings back only what this isolation hid.
                        if (!elementsToIsolate.Contains(viewElement) && viewElement.CanBeHidden(view) && !viewElement.IsHidden(view))
                        {
                            _hiddenElements.Insert(viewElement);
                        }
                    }
                    try
                    {
                        ViewUtils.HideElements(view, _hiddenElements);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("ERROR: " + ex.Message);
                    }

                    foreach (Element element in _hiddenElements.Cast<Element>().ToList())
                    {
                        if (!element.IsHidden(view)) { _hiddenElements.Erase(element); }
                    }
                    foreach (Element element in elementsToIsolate.Cast<Element>().ToList())
                    {
                        // This removes from the caller's set every isolated element that is still
                        // visible. When the method returns, the set holds only the isolated
                        // elements that are hidden in the view.
                        if (element != null && !element.IsHidden(view)) { elementsToIsolate.Erase(element); }
                    }
                }
                // This line runs even when Start did not return Started. The catch block rolls
                // back only when the status is still Started.
                subTransationIsolate.Commit();
                _document.Regenerate();
                _uidoc.RefreshActiveView();
            }
            catch
            {
                if (subTransationIsolate != null && subTransationIsolate.GetStatus() == TransactionStatus.Started) { subTransationIsolate.RollBack(); }
            }
        }


        /// <summary>
        /// Handle the user selecting Show fromt he context menu control of the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        public virtual void miShowElementById_Click(object sender, EventArgs e)
        {
            ShowElement();
        }

        /// <summary>
        ///      Show element in form.
        /// </summary>
        public virtual void ShowElement()
        {
            try
            {
                RetrieveSelectedRows();
                ElementSet elementsToIsolate = new ElementSet();
                foreach (Element element in _selectedElements)
                {

                    if (element != null && _linkedFile != true)
                    {
                        elementsToIsolate.Insert(element);

                    }


                }
                // An empty set is still passed on to ShowElements. Any exception is swallowed.
                _uiApp.ActiveUIDocument.ShowElements(elementsToIsolate);

            }
            catch
            {

            }
        }

        /// <summary>
        /// Handle the user selecting Refresh from the context menu control of the form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void miRefreshView_Click(object sender, EventArgs e)
        {
            try
            {
                _uidoc.RefreshActiveView();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Unhides Hidden Elements in form.
        /// </summary>
        /// <param name="elements"><see cref="ElementSet"/> containing the Revit elements to be unhidden.</param>
        /// 
        public virtual void UnhideHiddenElements(ElementSet elements)
        {
            SubTransaction subTransactionUnhide = null;

            try
            {
                if (elements.Size > 0)
                {

                    subTransactionUnhide = new SubTransaction(_document);
                    if (subTransactionUnhide.Start() == TransactionStatus.Started)
                    {
                        foreach (Element e in elements)
                        {
                            // Each element is unhidden on its own, and only if it is still hidden
                            // in the view they were hidden in. Elements the user already unhid by hand are
                            // passed over.
                            if (e != null && e.IsHidden(_hiddenView ?? _document.ActiveView))
                            {
                                // A single-element set is built for each unhide call.
                                ElementSet eset = new ElementSet();
                                eset.Insert(e);
                                ViewUtils.UnHideElements(_hiddenView ?? _document.ActiveView, eset);
                            }
                        }
                        // The tracked set is emptied inside the sub-transaction, before the
                        // commit. If an exception is thrown before this point, the set is left
                        // untouched and the changes are rolled back.
                        elements.Clear();
                        subTransactionUnhide.Commit();
                        _document.Regenerate();
                        _uidoc.RefreshActiveView();
                    }

                }
            }
            catch
            {
                if (subTransactionUnhide != null && subTransactionUnhide.GetStatus() == TransactionStatus.Started) { subTransactionUnhide.RollBack(); }
            }
        }

        /// <summary>
        /// Disable Ui Menu Items .
        /// </summary>
        public void DisableMenuItems()
        {
            // These items must exist under these names, which only happens after
            // GenerateElementSelectionFunction. Before that the indexer returns null and this line
            // throws.
            _bidBrowser.GridContextMenu.Items["menuItemRefreshView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Enabled = false;
            _bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Enabled = false;
        }

        /// <summary>
        /// Evaluate if the model elements selected are loaded in a linked file in which case the
        /// associated Revit element will be null and nothing will be selected.
        /// <summary>
        public void LinkedFile(bool yes)
        {
            // This flag disables the menu and blocks selection, isolation and show for every row
            // until it is cleared again.
            if (yes) { _linkedFile = true; }
            else { _linkedFile = false; }
        }
        /// <summary>
        /// Enable context menu items
        /// <summary>
        public void EnableMenuItems()
        {
            _bidBrowser.GridContextMenu.Items["menuItemRefreshView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemShowElementById"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemIsolateSelectedElementsInActiveView"].Enabled = true;
            _bidBrowser.GridContextMenu.Items["menuItemUnhideHiddenElements"].Enabled = true;
        }

        /// <summary>
        /// Generate Management code specific to the current Revit project.
        /// </summary>

        public void GenerateMenuDl()
        {

            // This only marks the form as loaded, which allows the grid selection sync to run.
            _isLoaded = true;

        }
    }
}
