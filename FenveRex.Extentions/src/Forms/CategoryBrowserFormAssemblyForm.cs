/*
 * Lets the user browse a category's family types or assemblies in a browser control and narrow the
 * list with a search panel underneath. One of the Initialize overloads is called after
 * construction. The overload that takes a CategoryBrowserController is the complete path: it
 * connects the browser's list, tree and assembly selection events to both this form and that
 * controller, then reruns the last saved search. The selection handlers store selectedElementId
 * and selectedAssemblyId, which the Edit Family and Type Name Configuration buttons read later.
 * Window bounds and splitter distance are kept in static fields, so each new instance reopens
 * where the previous one closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using NordeMex.DebugUtilities;

using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Utilities;
using Point = System.Drawing.Point;

namespace FenveRex.Extentions.Forms
{
    public partial class CategoryBrowserFormAssemblyForm : Form
    {
        /// <summary>
        /// The static fields below are shared by every instance of the form. Form2_FormClosing
        /// writes them and SetPosition reads them. A locationX of 0 is read as "nothing stored
        /// yet".
        /// </summary>
        static int locationX;
        static int locationY;
        static int formHeight;
        static int formWidth;
        static int splitterDistance;
        /// <summary>
        /// Null until an Initialize overload runs; every handler that looks up an element uses its
        /// active document.
        /// </summary>
        UIApplication _uiApp;
        /// <summary>
        /// Written by itemSelected (list) and treeAfterSelect (tree); read by the Edit Family and
        /// Type Name Configuration handlers.
        /// </summary>
        ElementId selectedElementId;
        /// <summary>
        /// Changed only when the selected assembly row's tag resolves to a FamilySymbol; otherwise
        /// it keeps its previous value.
        /// </summary>
        ElementId selectedAssemblyId;
        /// <summary>
        /// A parent form that the OK and Cancel handlers close together with this one; it may stay
        /// null.
        /// </summary>
        Form _BIDForm;
        List<int> _selectedElementsIds;
        /// <summary>
        /// Set only by the controller overload of Initialize; buttonTypeNameConfiguration_Click
        /// returns early while it is null.
        /// </summary>
        CategoryBrowserController _cbc;
        int okButtonEnableMode;
        /// <summary>
        /// The search control calls back through this signature with the matching family ids and
        /// the request that produced them.
        /// </summary>
        private delegate void FoundFamilies(HashSet<ElementId> filteredFamilies, SearchRequestManager searchRequest);
        public CategoryBrowserFormAssemblyForm()
        {
            InitializeComponent();
            // Localization and search setup run only at run time, not when the designer hosts the
            // form.
            if (this.DesignMode == false)
            {
                Localization.SetControlsText(this);
                InitializeSearchComponent();
            }
        }

        public void Initialize(UIApplication uiApp, HashSet<ElementId> familyHash)
        {
            SetPosition();
            this._uiApp=uiApp;
            // Loads the browser from the given id set. This overload connects list and tree
            // selection only, not assembly selection.
            catBrowser.Init(uiApp, familyHash);
            catBrowser.selectedItemChangedCallBack(new EventHandler(this.itemSelected));
            catBrowser.treeAfterSelectCallBack(new EventHandler(this.treeAfterSelect));
            catBrowser.selectedItemChangedCallBack(new EventHandler(this.itemSelected));
        }
        /// <summary>
        /// Stores the application, selection and parent form and connects list selection. It does
        /// not call catBrowser.Init or configure the search control.
        /// </summary>
        public void Initialize(UIApplication uiApp, ElementId categoryId, List<int> selectedElementsIds, Form parentForm,
                                bool onlySkyligths)
        {
            SetPosition();
            this._uiApp = uiApp;
            this._selectedElementsIds = selectedElementsIds;
            this._BIDForm = parentForm;
            catBrowser.selectedItemChangedCallBack(new EventHandler(this.itemSelected));
        }

        public void Initialize(UIApplication uiApp, ElementId categoryId, List<int> selectedElementsIds, Form parentForm,
                                CategoryBrowserController cbc)
        {
            SetPosition();
            this._uiApp = uiApp;
            this._selectedElementsIds = selectedElementsIds;
            this._BIDForm = parentForm;
            this.catBrowser.Init(uiApp, categoryId, selectedElementsIds, true);

            // The search control gets the application and the category before any search runs,
            // because DeserializeAndSetSearchRequest at the end of this method starts one.
            familySearchControl.SetuiApp(uiApp);
            familySearchControl.FilterAssemblys = true;
            familySearchControl.SetAssemblyCategoryId(categoryId);
            checkBoxKeepOldDimensions.Enabled = true;
            checkBoxKeepOldDimensions.Visible = true;

            this._cbc = cbc;
            // The form and the controller both subscribe to list and assembly selection, so each
            // keeps its own record of the current choice.
            this.catBrowser.selectedItemChangedCallBack(new EventHandler(this.itemSelected));
            this.catBrowser.treeAfterSelectCallBack(new EventHandler(this.treeAfterSelect));
            this.catBrowser.selectedItemChangedCallBack(new EventHandler(cbc.itemSelected));
            this.catBrowser.AssemblySelectionChangedCallback(new EventHandler(cbc.SelectedAssemblyChanged));
            this.catBrowser.AssemblySelectionChangedCallback(new EventHandler(SelectedAssemblyChanged));
            // The checkbox's CheckedChanged already carries the designer's handler; the
            // controller's handler is added after it, so the form updates the browser first.
            this.cbKeepOldDimensionsCallBack(new EventHandler(cbc.cbKeepOldDimensionsCheckedChanged));
            // The controller starts from the box as the designer ticks it, not only from its later changes.
            cbc.cbKeepOldDimensionsCheckedChanged(checkBoxKeepOldDimensions, EventArgs.Empty);
            this.Refresh();
            // Runs last, once the browser and search control are ready. Its results come back
            // through FoundFamiliesCallBack.
            DeserializeAndSetSearchRequest();
        }
        public void InitializeSearchComponent()
        {
            // The default condition and types are set before the callback is registered, so the
            // control has valid settings before any search reports results.
            this.familySearchControl.InitializeDefaultSearchCondition();
            this.familySearchControl.InitializeDefaultSearchTypes();
            FoundFamilies searcCallback = new FoundFamilies(FoundFamiliesCallBack);
            this.familySearchControl.SetSearchCallback(searcCallback);
        }

        /// <summary>
        /// Refills the browser with the filtered ids and saves the request as XML.
        /// DeserializeAndSetSearchRequest reads that file, so the next form that opens repeats this
        /// search.
        /// </summary>
        public void FoundFamiliesCallBack(HashSet<ElementId> filteredFamilies, SearchRequestManager searchRequest)
        {
            this.catBrowser.FillDataTableAssembliesForReplaceFiltered(filteredFamilies);
            ApplicationData.SerializeXml(searchRequest,
                XMLFamilyAssemblySearchContolFileName.XmlFileName);
        }
        /// <summary>
        /// Maps category ids to family ids. For each category it collects the element types in the
        /// active document and keeps the family id of each FamilySymbol, skipping other types.
        /// Because the result is a set, a category whose types A1, A2 belong to family A and B1 to
        /// family B yields {A, B}.
        /// </summary>
        private HashSet<ElementId> FormatFamilyHashFromCategoryHash(HashSet<ElementId> familyHash)
        {
            HashSet<ElementId> formattedFamilyHash = new HashSet<ElementId>();
            foreach (ElementId catId in familyHash)
            {
                FilteredElementCollector fec = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
                IList<Element> mFamilysFit = fec.OfCategoryId(catId).WhereElementIsElementType().ToElements();

                foreach (Element ele in mFamilysFit)
                {
                    if (ele is FamilySymbol)
                    {
                        FamilySymbol fs = (FamilySymbol)ele;
                        formattedFamilyHash.Add(fs.Family.Id);
                    }
                }
            }
            return formattedFamilyHash;
        }


        void DeserializeAndSetSearchRequest()
        {
            // A null result (no saved request) takes the default branch. A stored object of
            // another type makes the cast throw.
            SearchRequestManager searchRequest = (SearchRequestManager)ApplicationData.DeserializeXml(typeof(SearchRequestManager),
                XMLFamilyAssemblySearchContolFileName.XmlFileName);
            if (searchRequest != null)
                familySearchControl.SearchBySearchRequest(searchRequest);
            else
            {
                // The default request searches by family name with the "contains" condition and
                // empty text, using the localized strings for each option.
                SearchRequestManager newSearchRequest = new SearchRequestManager();
                newSearchRequest.SearchCondition = Localization.GetString("comboBoxItemSearchContains");
                newSearchRequest.SearchText = "";
                newSearchRequest.SearchType = Localization.GetString("comboBoxItemSearchControlSearchFamilyName");
                familySearchControl.SearchBySearchRequest(newSearchRequest);
            }
        }

        public void SetModifyDoorsCaption()
        {
            this.Text = Localization.GetString("globalCaptionDoorModify");
        }

        public void SetFormCaption(String caption)
        {
            this.Text = caption;
        }

        public void buttonCloseVisible(bool visible)
        {
            this.buttonCancel.Visible = visible;
        }

        public void buttonOkVisible(bool visible)
        {
            this.buttonOK.Visible = visible;
        }
        public void AssemblyWindowVisible()
        {
            this.catBrowser.AssemblyWindowVisible();
        }

        public void ShowKeepOldDimensionsCheckBox(bool visible)
        {
            this.checkBoxKeepOldDimensions.Visible = visible;
            this.checkBoxKeepOldDimensions.Visible = true;
        }

        public void SetBIDForm(Form bid)
        {
            this._BIDForm = bid;
        }

        /// <summary>
        /// Always leaves the button disabled; treeAfterSelect enables it once a tree node whose
        /// type is a FamilySymbol is selected.
        /// </summary>
        public void buttonEditFamilySetVisible(bool visible)
        {
            this.buttonEditFamily.Visible = visible;
            this.buttonEditFamily.Enabled = false;
        }

        public void buttonEditFamilyCallBack(EventHandler handler)
        {
            buttonEditFamily.Click += handler;
        }

        public void ExcludeCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            catBrowser.ExcludeCategoryFamilyHavingBuiltinParameter(catId, parameter, st, parameterValue);
        }
        public void IncludeOnlyCategoryFamilyHavingBuiltinParameter(ElementId catId, BuiltInParameter parameter, StorageType st, object parameterValue)
        {
            catBrowser.IncludeOnlyCategoryFamilyHavingBuiltinParameter(catId, parameter, st, parameterValue);
        }

        public void buttonOkCallBack(EventHandler handler)
        {
            this.buttonOK.Click += handler;
        }

        public void cbKeepOldDimensionsCallBack(EventHandler handler)
        {
            this.checkBoxKeepOldDimensions.CheckedChanged += handler;
        }
        private void itemSelected(object sender, EventArgs e)
        {
            // Sender must be the browser's ListView. Only a single selection updates the id; zero
            // or several selected items keep the previous value.
            ListView lv = (ListView)sender;
            if (lv.SelectedItems.Count == 1)
            {
                selectedElementId = (ElementId)lv.SelectedItems[0].Tag;
            }
        }
        public void itemSelectedAssemblyCallback(EventHandler handler)
        {
            catBrowser.selectedItemAssemblyChangedCallBack(handler);
        }
        private void SelectedAssemblyChanged(object sender, EventArgs e)
        {
            // OK is enabled on any assembly selection change, even when the new row does not
            // resolve to a FamilySymbol.
            buttonOK.Enabled = true;
            ListView lv = (ListView)sender;
            if (lv.SelectedItems.Count == 1)
            {
                ElementId typeId = (ElementId)lv.SelectedItems[0].Tag;
                if (typeId != null)
                {
                    Element type = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, typeId);
                    if (type is FamilySymbol)
                    {
                        selectedAssemblyId = typeId;
                    }
                }
            }
        }
        public void FamilyInstanceTag()
        {
        }
        private void treeAfterSelect(object sender, EventArgs e)
        {
            // Disabled first, so any node that does not resolve to a FamilySymbol leaves the
            // button off. Each node's Tag must be a TreeNodeTagInfo; a null TypeId skips the
            // lookup.
            buttonEditFamily.Enabled = false;
            TreeView tv = (TreeView)sender;
            TreeNode n = tv.SelectedNode;
            TreeNodeTagInfo nti = (TreeNodeTagInfo)n.Tag;
            ElementId typeId = nti.TypeId;
            if (typeId != null)
            {
                Element type = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, typeId);

                if (type is FamilySymbol)
                {
                    selectedElementId = typeId;
                    buttonEditFamily.Enabled = true;
                }
            }
        }
        /// <summary>
        /// The designer subscribed this handler before any handler added through buttonOkCallBack,
        /// so the form and its parent close before those handlers run.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
            if (this._BIDForm != null) this._BIDForm.Close();
        }


        /// <summary>
        /// Restores the stored bounds and browser splitter when a position was saved; the first
        /// time it only moves the window to (100, 100) and keeps the designer size.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0)
            {
                this.Location = new Point(locationX, locationY);
                this.Size = new Size(formWidth, formHeight);
                catBrowser.setSplitterDistance(splitterDistance);
            }
            else this.Location = new Point(100, 100);
        }

        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the window is maximized or minimized, Bounds gives that state's rectangle;
            // RestoreBounds gives the normal-state one, so the next instance opens at a normal
            // size.
            System.Drawing.Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            locationX = bounds.X;
            locationY = bounds.Y;
            formHeight = bounds.Height;
            formWidth = bounds.Width;
            splitterDistance = catBrowser.getSplitterDistance();
        }

        private void cbKeepOldDimensions_CheckedChanged(object sender, EventArgs e)
        {
            // A ticked box hides the full symbol list and disables Type Name Configuration;
            // clearing it does the reverse. The designer starts the box ticked, which matches the
            // button's initial disabled state.
            catBrowser.ShowAllFamilySymbols = !((CheckBox)sender).Checked;
            if (((CheckBox)sender).Checked) this.buttonTypeNameConfiguration.Enabled = false;
            else this.buttonTypeNameConfiguration.Enabled = true;

        }

        /// <summary>
        /// Replaces the caller's set with a new one rather than adding to it. The result holds
        /// category ids; FormatFamilyHashFromCategoryHash can turn such a set into family ids.
        /// </summary>
        public static void FillCategories(Document oDocument, ref HashSet<ElementId> familyHash)
        {
            Categories categories = oDocument.Settings.Categories;
            Category cat = null;
            familyHash = new HashSet<ElementId>();
            cat = categories[BuiltInCategory.OST_DuctTerminal];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_StairsRailingBaluster];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_CableTrayFitting];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Casework];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Columns];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_CommunicationDevices];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_ConduitFitting];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_DataDevices];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Doors];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_DuctAccessory];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_DuctFitting];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_ElectricalEquipment];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_ElectricalFixtures];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Entourage];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_FireAlarmDevices];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Furniture];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_FurnitureSystems];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_GenericModel];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_LightingDevices];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_LightingFixtures];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Mass];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_MechanicalEquipment];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_NurseCallDevices];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Parking];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_PipeAccessory];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_PipeFitting];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Planting];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_PlumbingFixtures];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_SecurityDevices];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Site];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_SpecialityEquipment];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Sprinklers];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_StructuralColumns];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_StructConnections];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_StructuralFoundation];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_StructuralFraming];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_StructuralStiffener];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_TelephoneDevices];
            familyHash.Add(cat.Id);
            cat = categories[BuiltInCategory.OST_Windows];
            familyHash.Add(cat.Id);
        }

        private void buttonEditFamily_Click(object sender, EventArgs e)
        {
            // Cast outside the try: selectedElementId must name a FamilySymbol, or the cast throws
            // before any message box can appear.
            Element type = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, selectedElementId);
            FamilySymbol fs = (FamilySymbol)type;
            Family f = fs.Family;

            try
            {
                // Opens the family for editing, saves it under a name from ApplicationData based
                // on "<family name>.rfa", and closes that family document without saving again.
                // Only then does this form close and the saved file open as the active document.
                Document fd = _uiApp.ActiveUIDocument.Document.EditFamily(f);
                string fileName = f.Name + ".rfa";
                string newFileName = ApplicationData.GetFileName(fileName, true);
                fd.SaveAs(newFileName);
                fd.Close(false);
                this.Close();
                _uiApp.OpenAndActivateDocument(newFileName);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(ex);
                String caption = Localization.GetString("messageBoxCaptionMessage");
                // If opening or saving fails, the message depends on IsEditable, checked first,
                // then IsInPlace. Any other cause gets the general message.
                if (!f.IsEditable)
                {
                    String msg = Localization.GetString("messageFamilyIsNotEditable");
                    MessageBox.Show(msg, caption,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
                else if (f.IsInPlace)
                {
                    String msg = Localization.GetString("messageFamilyEditIsInPlace");
                    MessageBox.Show(msg, caption,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
                else
                {
                    String msg = Localization.GetString("messageCantEditFamily");
                    MessageBox.Show(msg, caption,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
            }

        }
        private static void OpenFamily(object stateInfo)
        {
            // stateInfo must be a file path string; Process.Start opens it with the program the
            // shell associates with it.
            string familyFilePath = (string)stateInfo;
            System.Diagnostics.Process.Start(familyFilePath);
        }
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Same behavior as OK: this form closes first, then the parent form, if one was set.
            Close();
            if (this._BIDForm != null) this._BIDForm.Close();
        }

        private void CategoryBrowserFormAssembly_Load(object sender, EventArgs e)
        {
            // Runs SetPosition again on Load, so a form shown without any Initialize call still
            // gets the stored or default position.
            SetPosition();
        }

        /// <summary>
        /// Resolves a FamilySymbol from the current selection, taking the symbol of an instance if
        /// needed. fs stays null for any other element, and the handler then returns. The result
        /// from the naming dialog is written into the controller, so _cbc must have been set by the
        /// controller overload of Initialize.
        /// </summary>
        private void buttonTypeNameConfiguration_Click(object sender, EventArgs e)
        {
            if (selectedElementId == null || this._cbc == null) return;
            Element type = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, selectedElementId);
            FamilySymbol fs = null;
            if (type is FamilyInstance)
            {
                FamilyInstance fi = (FamilyInstance)type;
                fs = fi.Symbol;
            }
            else if (type is FamilySymbol)
            {
                fs = (FamilySymbol)type;
            }

            if (fs == null) return;
            NamingConfigurationForm ncf = new NamingConfigurationForm();
            String strTypeNameFormat = "";
            String ZoneName = "";
            String FamilyName = "";
            // Fills the three strings from the symbol's name; only ZoneName is passed on to the
            // dialog.
            CategoryBrowserController.findUnitNameAddin(fs.Name, ref strTypeNameFormat, ref ZoneName, ref FamilyName);
            ncf.Initialize(ZoneName, fs, fs.Category.Id.IntegerValue);
            ncf.ShowDialog();
            // Copies the dialog's result into the controller once the dialog closes, whatever
            // button closed it.
            this._cbc.ntn = ncf.ntnReturn;
        }
    }
}
