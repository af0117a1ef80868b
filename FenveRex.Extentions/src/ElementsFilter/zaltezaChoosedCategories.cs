using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.Revit.UI;

using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.ElementsFilter
{
    /// <summary>
    /// Choosed categories class
    /// Class for serialization
    /// </summary>
    public class zaltezaChoosedCategories : ICloneable
    {
        /// <summary>
        /// Deserialize choosed categories
        /// </summary>
        /// <returns>
        /// zaltezaChoosedCategories
        /// </returns>
        public static zaltezaChoosedCategories init()
        {
            // Reads from the default settings file. The same name is used by the parameterless
            // Serialize, so the two round-trip.
            return init(GlobalConstants.File_ChosedCats);
        }
        /// <summary>
        /// Deserialize choosed categories
        /// </summary>
        /// <param name="fileName">
        /// File name
        /// </param>
        /// <returns>
        /// zaltezaChoosedCategories
        /// </returns>
        public static zaltezaChoosedCategories init(string fileName)
        {
            zaltezaChoosedCategories choosedCategories = new zaltezaChoosedCategories();

            try
            {
                choosedCategories = ApplicationData.DeserializeXml(
                    choosedCategories.GetType(), fileName)
                    as zaltezaChoosedCategories;
            }
            catch (Exception)
            {
                // Any failure while reading or deserializing returns null rather than an empty
                // object, so callers must check for null. A result that is not of this type also
                // comes back as null through the "as" cast.
                return null;
            }

            return choosedCategories;
        }
        /// <summary>
        /// Default value for choosed categories
        /// </summary>
        public static zaltezaChoosedCategories DefaultValue
        {
            get
            {
                // A new instance is built on every get, so callers can change it without affecting
                // later defaults.
                zaltezaChoosedCategories choosedCategories = new zaltezaChoosedCategories();

                choosedCategories.FilteringFields.AddRange(
                    new zaltezaChoosedCategoryGroupingField[] {
                        new zaltezaChoosedCategoryGroupingField("Category")
                        ,new zaltezaChoosedCategoryGroupingField("Level")
                    });

                choosedCategories.GroupingFields.AddRange(
                    new zaltezaChoosedCategoryGroupingField[] {
                        new zaltezaChoosedCategoryGroupingField("Category")
                        ,new zaltezaChoosedCategoryGroupingField("Level")
                    });

                return choosedCategories;
            }
        }
        /// <summary>
        /// Get datagridviewcell filter for element with same group properties
        /// </summary>
        /// <param name="oCell">
        /// Target DataGridViewCell
        /// </param>
        /// <returns>
        /// Datagridview cell row filter
        /// </returns>
        public string GetDataGridCellFilter(DataGridViewCell oCell)
        {
            // The cell value is cast to int, so the cell must hold a boxed int. Any other value
            // throws InvalidCastException before a filter is built.
            int tolalCount = (int)oCell.Value;
            DataGridView oDataGridView = oCell.DataGridView;

            string rowFilter = "";
            foreach (zaltezaChoosedCategoryGroupingField oGroupField in this.GroupingFields)
            {
                // Only the id field takes this branch. A DBNull value gives an "is null" test, a
                // string is inserted as a quoted literal, and any other value is inserted in
                // invariant culture form.
                if (oGroupField.FieldName == GlobalConstants.Global_Id)
                {
                    string tmpfilter = " AND ";
                    object cellValue = oDataGridView.Rows[oCell.RowIndex]
                        .Cells[oGroupField.FieldName].Value;

                    if (cellValue is DBNull)
                    {
                        tmpfilter += "[" + oGroupField.FieldName + "] is null";
                    }
                    else if (cellValue is string)
                    {
                        string strValue = (string)cellValue;
                        tmpfilter += "[" + oGroupField.FieldName + "]='" + strValue.Replace("'", "''") + "'";
                    }
                    else
                    {
                        tmpfilter += "[" + oGroupField.FieldName + "]="
                            + Convert.ToString(cellValue, CultureInfo.InvariantCulture);
                    }

                    rowFilter += tmpfilter;
                }
                else
                {
                    // Every other grouping field is formatted by GetString4RowFilter from the
                    // value in the clicked row's cell of the same name. This expects a column
                    // named after each grouping field.
                    rowFilter += " AND "
                        + DataSetUtilities.GetString4RowFilter(
                            oGroupField.FieldName
                            , oDataGridView.Rows[oCell.RowIndex]
                                .Cells[oGroupField.FieldName]
                                .Value);
                }
            }

            // The clicked cell's column name is the value matched against the name field, so the
            // filter keeps only rows in the same group whose name equals that column. Example: a
            // column named "Doors" adds a clause on the name field equal to "Doors".
            rowFilter += " AND " +
                DataSetUtilities.GetString4RowFilter(
                    GlobalConstants.Global_Name,
                    oDataGridView.Columns[oCell.ColumnIndex].Name);

            //Delete " AND" after find first where
            rowFilter = rowFilter.Substring(5);
            return rowFilter;
        }
        /// <summary>
        /// Add category to Categories
        /// </summary>
        /// <param name="Id">
        /// Category Id
        /// </param>
        /// <param name="Name">
        /// Category name
        /// </param>
        public void AddCategory(int Id, string Name)
        {
            if (this.Categories == null)
            {
                this.Categories = new List<zaltezaChoosedCategory>();
            }

            this.Categories.Add(new zaltezaChoosedCategory(Id, Name));
        }
        /// <summary>
        /// Add multiple categories
        /// </summary>
        /// <param name="doc">
        /// Current document
        /// </param>
        /// <param name="categoryNames">
        /// Category names enumerable
        /// </param>
        public void AddCategories(Autodesk.Revit.DB.Document doc
            , IEnumerable<string> categoryNames)
        {
            DataTable allCats = MyCategories
                .GetModelCategoryTable(doc, false, false);

            foreach (string categoryName in categoryNames)
            {
                // The sort is set on the default view before each FindRows, because FindRows
                // searches on the current sort key. A name with no match adds nothing. A name that
                // matches several rows adds each of them.
                allCats.DefaultView.Sort = GlobalConstants.Global_Name;
                DataRowView[] rows = allCats.DefaultView.FindRows(categoryName);
                foreach (DataRowView row in rows)
                {
                    // Uses AddCategory, which does not check for duplicates. Repeated or matching
                    // names add the same id more than once.
                    this.AddCategory((int)row[GlobalConstants.Global_Id]
                        , row[GlobalConstants.Global_Name].ToString());
                }
            }
        }
        /// <summary>
        /// Add unic category to Categories
        /// </summary>
        /// <param name="Id">
        /// Category Id
        /// </param>
        /// <param name="Name">
        /// Category name
        /// </param>
        public void AddCategoryUnic(int Id, string Name)
        {
            zaltezaChoosedCategory category = new zaltezaChoosedCategory(Id, Name);
            // Duplicates are detected by Id only. A second entry with the same Id and a different
            // Name is ignored.
            if (!this.ContainsCategory(category))
            {
                this.Categories.Add(category);
            }
        }
        /// <summary>
        /// If Categories contain table of category
        /// </summary>
        /// <param name="item">
        /// Category to find
        /// </param>
        /// <returns>
        /// If Categories contain category
        /// </returns>
        private bool ContainsCategory(zaltezaChoosedCategory item)
        {
            // Creates the list as a side effect, so AddCategoryUnic can add to it straight after a
            // false result.
            if (this.Categories == null)
            {
                this.Categories = new List<zaltezaChoosedCategory>();
                return false;
            }

            foreach (zaltezaChoosedCategory category in this.Categories)
            {
                if (category.Id == item.Id)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Add grouping field to GroupingFields
        /// </summary>
        /// <param name="Name">
        /// Field name
        /// </param>
        public void AddGroupingField(string Name)
        {
            if (this.GroupingFields == null)
            {
                this.GroupingFields = new List<zaltezaChoosedCategoryGroupingField>();
            }

            this.GroupingFields.Add(new zaltezaChoosedCategoryGroupingField(Name));
        }
        /// <summary>
        /// Serialize this to xml file
        /// </summary>
        public void Serialize()
        {
            string fileName = GlobalConstants.File_ChosedCats;

            this.Serialize(fileName);
        }
        /// <summary>
        /// Serialize this to xml file
        /// </summary>
        /// <param name="fileName">
        /// Target file name
        /// </param>
        public void Serialize(string fileName)
        {
            ApplicationData.SerializeXml(this, fileName);
        }
        /// <summary>
        /// Get sorted string with GroupingFields FieldNames
        /// </summary>
        /// <returns>
        /// List separated FieldNames
        /// </returns>
        public string GetGroupingFieldsSortString()
        {
            string sortString = "";
            foreach (zaltezaChoosedCategoryGroupingField oGroupField in GroupingFields)
            {
                sortString += "," + oGroupField.FieldName;
            }

            // Removes the leading comma. An empty GroupingFields list gives an empty string, which
            // is why this step is guarded. Example: Category and Level give "Category,Level".
            if (!String.IsNullOrEmpty(sortString))
            {
                sortString = sortString.Substring(1);
            }

            return sortString;
        }
        /// <summary>
        /// Get GroupingFields FieldNames array
        /// </summary>
        /// <returns>
        /// GroupingFields FieldNames
        /// </returns>
        public string[] GetGroupingFieldsFieldNames()
        {
            List<string> oList = new List<string>();
            foreach (zaltezaChoosedCategoryGroupingField oGroupField in GroupingFields)
            {
                oList.Add(oGroupField.FieldName);
            }

            return oList.ToArray();
        }
        /// <summary>
        /// Query column header text for GroupingFields FieldNames
        /// </summary>
        /// <param name="oDataGridView">
        /// Target DataGridView
        /// </param>
        public void SetCaptions4GroupingFieldsField(DataGridView oDataGridView)
        {
            foreach (zaltezaChoosedCategoryGroupingField oGroupField
                in this.GroupingFields)
            {
                // Fields with no matching column keep their previous Caption.
                if (oDataGridView.Columns.Contains(oGroupField.FieldName))
                {
                    oGroupField.Caption = oDataGridView.Columns[oGroupField.FieldName].HeaderText;
                }
            }
        }
        /// <summary>
        /// Make a memeberwise copy of this object
        /// </summary>
        /// <returns>
        /// Memeberwise copy of this object
        /// </returns>
        public zaltezaChoosedCategories Clone()
        {
            //Memberwise copy.
            zaltezaChoosedCategories copy = new zaltezaChoosedCategories();
            // The lists are new, but they hold the same item objects as the original. Changing a
            // field such as Caption on an item in the copy also changes it in the original. This
            // throws if any list is null.
            copy.Categories = new List<zaltezaChoosedCategory>(this.Categories);
            copy.GroupingFields = new List<zaltezaChoosedCategoryGroupingField>(this.GroupingFields);
            copy.FilteringFields = new List<zaltezaChoosedCategoryGroupingField>(this.FilteringFields);
            copy.dataFilters = new List<ElementFilterInfo>(this.dataFilters);
            return copy;
        }
        /// <summary>
        /// Make a memeberwise copy of this object
        /// </summary>
        /// <returns>
        /// Memeberwise copy of this object
        /// </returns>
        public object CloneObject()
        {
            //Memberwise copy.
            return this.Clone();
        }
        /// <summary>
        /// Call CloneObject
        /// </summary>
        /// <returns>
        /// Memeberwise copy of this object
        /// </returns>
        object ICloneable.Clone()
        {
            return this.CloneObject();
        }
        /// <summary>
        /// zaltezaChoosedCategories class constractor
        /// </summary>
        public zaltezaChoosedCategories()
        {
        }
        /// <summary>
        /// Selected categories
        /// </summary>
        public List<zaltezaChoosedCategory> Categories =
            new List<zaltezaChoosedCategory>();
        /// <summary>
        /// Grouping fields
        /// </summary>
        public List<zaltezaChoosedCategoryGroupingField> GroupingFields =
            new List<zaltezaChoosedCategoryGroupingField>();
        /// <summary>
        /// Filtering fields
        /// </summary>
        public List<zaltezaChoosedCategoryGroupingField> FilteringFields =
            new List<zaltezaChoosedCategoryGroupingField>();
        /// <summary>
        /// Data filters
        /// </summary>
        public List<ElementFilterInfo> dataFilters =
            new List<ElementFilterInfo>();
    }
    /// <summary>
    /// Class for selected categories
    /// </summary>
    public class zaltezaChoosedCategory
    {
        /// <summary>
        /// Category Id
        /// </summary>
        public int Id;
        /// <summary>
        /// Category Name
        /// </summary>
        public string Name;
        /// <summary>
        /// zaltezaChoosedCategory class constractor
        /// </summary>
        public zaltezaChoosedCategory()
        {
        }
        /// <summary>
        /// zaltezaChoosedCategory class constractor
        /// </summary>
        /// <param name="Id">
        /// Category Id
        /// </param>
        public zaltezaChoosedCategory(int Id)
            : this(Id, String.Empty)
        {
        }
        /// <summary>
        /// zaltezaChoosedCategory class constractor
        /// </summary>
        /// <param name="Id">
        /// Category Id
        /// </param>
        /// <param name="Name">
        /// Category Name
        /// </param>
        public zaltezaChoosedCategory(int Id, string Name)
        {
            this.Id = Id;
            this.Name = Name;
        }
    }
    /// <summary>
    /// Class for categories grouping (filtering) fields
    /// </summary>
    public class zaltezaChoosedCategoryGroupingField
    {
        /// <summary>
        /// Field name
        /// </summary>
        public string FieldName;
        /// <summary>
        /// Column heeader text, query from datagridview
        /// </summary>
        public string Caption;
        /// <summary>
        /// zaltezaChoosedCategory class constractor
        /// </summary>
        public zaltezaChoosedCategoryGroupingField()
        {
        }
        /// <summary>
        /// zaltezaChoosedCategory class constractor
        /// </summary>
        /// <param name="FieldName">
        /// Field name
        /// </param>
        public zaltezaChoosedCategoryGroupingField(string FieldName)
        {
            this.FieldName = FieldName;
        }
    }
    /// <summary>
    /// Elements filter main class
    /// </summary>
    public class ElementsFilter
    {
        /// <summary>
        /// Revit external command method
        /// </summary>
        /// <param name="uiApp">
        /// Revit external command context
        /// </param>
        /// <returns>
        /// Result sucsess
        /// </returns>
        public static Result FilterElements(UIApplication uiApp)
        {
            #region Filteringfields
            List<string> filteringfields = new List<string>();

            ElementFilterInfo data = new ElementFilterInfo();
            data.Document
                = Path.GetFileName(uiApp.ActiveUIDocument.Document.PathName);
            List<ElementFilterInfo> datas = new List<ElementFilterInfo>();

            datas.Add(data);
            // The dialog is first scoped to the active document's file name, using the "Document"
            // field. A document that has never been saved has an empty PathName and gives an empty
            // name.
            filteringfields.Add("Document");
            #endregion

            FormElementFiltering form = new FormElementFiltering(
                uiApp
                , null
                , datas
                , filteringfields
                , true
                , FormElementFiltering.ElementInfoTypeEnum.FromExtentions);

            string settingsfileName = ApplicationData.GetFileName(
                GlobalConstants.File_FilterFile, false);
            bool err = false;
            try
            {
                // Load failures are treated the same as an empty filter list. The defaults are
                // used in both cases.
                form.LoadSettings(settingsfileName);
            }
            catch (Exception)
            {
                err = true;
            }

            if (err
                || form.Filter == null
                || form.Filter.Count() == 0)
            {
                zaltezaChoosedCategories choosedCategories
                    = zaltezaChoosedCategories.DefaultValue;

                // The default starting filter is the Doors category, using its name from the
                // active document.
                choosedCategories.dataFilters.Add(new ElementFilterInfo
                {
                    Category = uiApp.ActiveUIDocument.Document.Settings.Categories[
                        Autodesk.Revit.DB.BuiltInCategory.OST_Doors].Name
                });

                FormElementFiltering.ElementFilterFormSettings elementFilterFormSettings
                    = new FormElementFiltering.ElementFilterFormSettings();
                elementFilterFormSettings.FilterSettings = choosedCategories;

                form.Settings = elementFilterFormSettings;
            }

            // A current selection overrides both the loaded and the default filters. Each selected
            // element becomes one data filter built from the filtering fields, with "Id" added
            // first so those exact elements can be matched.
            if (uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                FormElementFiltering.ElementFilterFormSettings settings
                    = form.Settings;

                // The check keeps "Id" from being added twice when the loaded settings already
                // contain it.
                if (!settings.FilterSettings.FilteringFields.Any(
                    g => g.FieldName == "Id"))
                {
                    settings.FilterSettings.FilteringFields.Add(
                       new zaltezaChoosedCategoryGroupingField("Id"));
                }

                List<ElementFilterInfo> newDataFilters
                    = new List<ElementFilterInfo>();
                foreach (Autodesk.Revit.DB.Element oElement in
                    uiApp.ActiveUIDocument.Selection.Elements)
                {
                    NordeMex.ElementExtentions.ElementInfoCS oElInfo
                        = new NordeMex.ElementExtentions.ElementInfoCS(oElement, true);

                    ElementFilterInfo newDataFilter =
                        ElementFilter.GetElementFilterFromElementInfo(
                            oElInfo, settings.FilterSettings
                            .FilteringFields.Select(f => f.FieldName));

                    newDataFilters.Add(newDataFilter);
                }

                settings.FilterSettings.dataFilters = newDataFilters;
                // Saved expanded paths are cleared because they refer to the replaced filters.
                settings.ExpandedTreePaths = null;

                // Settings is assigned back because changes made through the getter are not
                // assumed to reach the form.
                form.Settings = settings;
            }

            form.ShowDialog();

            if (form.DialogResult == DialogResult.OK)
            {
                // The selection is replaced only on OK. A cancelled dialog leaves the selection
                // untouched.
                uiApp.ActiveUIDocument.Selection.Elements.Clear();
                foreach (NordeMex.ElementExtentions.ElementInfoCS oElInfo
                    in form.SelectedElementsInfo)
                {
                    Autodesk.Revit.DB.ElementId id =
                        new Autodesk.Revit.DB.ElementId(oElInfo.Id);
                    uiApp.ActiveUIDocument.Selection.Elements.Add(
                        NordeMex.ElementUtils.CollectorUtils
                        .GetElement(
                            uiApp.ActiveUIDocument.Document, id));
                }
            }

            // Reports success even when the dialog is cancelled.
            return Result.Succeeded;
        }
    }
}
