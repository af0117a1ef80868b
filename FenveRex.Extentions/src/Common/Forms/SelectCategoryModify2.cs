/*
 * Fills a checked list with the names of the categories of the active document's placed elements
 * when the form loads, ticking those already in SelectedCategories. On OK it turns the ticked
 * names back into categories and collects their elements. GetAllCategories is virtual and runs on
 * every load, so a derived form that overrides it decides both the list and Elements. The OK
 * handler relies on _categories holding every listed name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementExtentions;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Forms
{
    /// <summary>
    /// Lets the user check the categories whose elements the element browser shows: the list holds
    /// the categories of the project's placed elements (GetAllCategories, which a derived form may
    /// narrow); OK gives the checked categories and their elements (CategoryElements).
    /// </summary>
    public class SelectCategoryModify2 : Form
    {
        protected UIApplication _uiApp;
        protected Dictionary<string, Category> _categories;

        /// <summary>The checked categories; those set before the form loads start checked.</summary>
        public Dictionary<string, Category> SelectedCategories;

        /// <summary>The elements that the listed categories hold.</summary>
        public List<Element> Elements;

        /// <summary>The elements of the checked categories, set on OK.</summary>
        public List<ElementInfoCS> CategoryElements = new List<ElementInfoCS>();

        protected CheckedListBox checkedListBoxCategories;
        protected Button buttonOK;
        protected Button buttonCancel;

        public SelectCategoryModify2(UIApplication uiApp)
        {
            _uiApp = uiApp;
            InitializeComponent();
            if (!DesignMode)
            {
                Localization.SetControlsText(this);
            }
            Load += SelectCategoryModify2_Load;
        }

        /// <summary>
        /// The categories of the project's placed elements, by name, and those elements.
        /// </summary>
        public virtual void GetAllCategories()
        {
            Elements = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document)
                .WhereElementIsNotElementType()
                .Where(element => element.Category != null)
                .ToList();
            _categories = new Dictionary<string, Category>();
            // Elements are visited in category-name order, so names are added alphabetically; of
            // two categories with the same name only the first is kept.
            foreach (Element element in Elements.OrderBy(e => e.Category.Name))
            {
                if (!_categories.ContainsKey(element.Category.Name))
                {
                    _categories.Add(element.Category.Name, element.Category);
                }
            }
        }

        public void PopulateCategoryList(Dictionary<string, Category> categories)
        {
            checkedListBoxCategories.Items.Clear();
            if (categories == null)
            {
                return;
            }
            foreach (string name in categories.Keys)
            {
                // A name starts ticked only when SelectedCategories is set and holds it, so a
                // selection passed in before loading shows again.
                checkedListBoxCategories.Items.Add(name, SelectedCategories != null && SelectedCategories.ContainsKey(name));
            }
        }

        private void SelectCategoryModify2_Load(object sender, EventArgs e)
        {
            GetAllCategories();
            PopulateCategoryList(_categories);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Ticked names are looked up in _categories, so the list must have been filled from
            // that dictionary or the lookup throws.
            SelectedCategories = checkedListBoxCategories.CheckedItems.Cast<string>().ToDictionary(name => name, name => _categories[name]);
            // Elements are matched by category id, not by name, e.g. ticking Walls keeps every
            // element whose category id equals that of Walls.
            HashSet<int> categoryIds = new HashSet<int>(SelectedCategories.Values.Select(category => category.Id.IntegerValue));
            // When Elements was never filled, the result is an empty list.
            CategoryElements = (Elements ?? new List<Element>())
                .Where(element => element.Category != null && categoryIds.Contains(element.Category.Id.IntegerValue))
                .Select(element => new ElementInfoCS(element, true))
                .ToList();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            checkedListBoxCategories = new CheckedListBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            SuspendLayout();
            checkedListBoxCategories.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            checkedListBoxCategories.CheckOnClick = true;
            checkedListBoxCategories.Location = new System.Drawing.Point(12, 12);
            checkedListBoxCategories.Name = "checkedListBoxCategories";
            checkedListBoxCategories.Size = new System.Drawing.Size(260, 304);
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.Location = new System.Drawing.Point(116, 326);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.Text = "OK";
            buttonOK.Click += buttonOK_Click;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(197, 326);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.Text = "Cancel";
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(284, 361);
            Controls.Add(checkedListBoxCategories);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "SelectCategoryModify2";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Categories";
            ResumeLayout(false);
        }
    }
}
