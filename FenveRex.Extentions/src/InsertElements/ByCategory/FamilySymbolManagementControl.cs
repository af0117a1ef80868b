using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.InsertElements.ByCategory
{
    /// <summary>
    /// The side panel of the insertion browser: the preview of the current family type
    /// (pictureBoxPicture) and the button that adds a family type of the document to the browser's
    /// table (rows without a rule for the related elements are left out, see SetRowData).
    /// </summary>
    public class FamilySymbolManagementControl : UserControl
    {
        public PictureBox pictureBoxPicture = new PictureBox();
        public Button buttonAdd = new Button();

        private UIApplication _uiApp;
        private ElementBrowser4Symbols _browser;

        public FamilySymbolManagementControl()
        {
            pictureBoxPicture.Dock = DockStyle.Top;
            pictureBoxPicture.Height = 88;
            pictureBoxPicture.SizeMode = PictureBoxSizeMode.Zoom;
            buttonAdd.Dock = DockStyle.Top;
            buttonAdd.Text = Tallenex.Mui.Localization.GetString("buttonAdd");
            buttonAdd.Click += buttonAdd_Click;
            Controls.Add(buttonAdd);
            Controls.Add(pictureBoxPicture);
        }

        public void Init(UIApplication uiApp, ElementBrowser4Symbols browser)
        {
            _uiApp = uiApp;
            _browser = browser;
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            try
            {
                Document doc = _uiApp.ActiveUIDocument.Document;
                HashSet<ElementId> ids = new HashSet<ElementId>(new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).ToElementIds());
                FamilySymbol fs = FamilySymbolSelectionUtils.PromptToSelectFamilySymbol(_uiApp, Tallenex.Mui.Localization.GetString("FormSelectFamilyType"), ids);
                if (fs != null)
                    AddFamilySymbol(fs);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" buttonAdd_Click()  ", ex);
            }
        }

        /// <summary>
        /// Adds the type's row to the browser's table where a rule applies to it; tells whether it did.
        /// </summary>
        public bool AddFamilySymbol(FamilySymbol fs)
        {
            ElementInfoCS info = new ElementInfoCS(fs, true);
            Dictionary<string, ParameterInfo> allParameters = new Dictionary<string, ParameterInfo>();
            Dictionary<string, ParameterInfo> commonParameters = new Dictionary<string, ParameterInfo>();
            Dictionary<string, ParameterInfo> groupingParameters = new Dictionary<string, ParameterInfo>();
            DataTable table = new ElementsToDataTable4Symbols(false).BuildTable(new List<ElementInfoCS> { info }, new HashSet<string>(),
                ref allParameters, ref commonParameters, new List<Document> { fs.Document }, false, true, ref groupingParameters);
            if (table == null)
                return false;
            bool added = false;
            foreach (DataRow row in table.Rows)
            {
                DataRow r = _browser.SetRowData(row);
                if (r != null)
                {
                    _browser._dataTable.Rows.Add(r);
                    added = true;
                }
            }
            if (added)
            {
                _browser._allElements.Add(info);
                // The grid shows the table through the tree's rows: both are rebuilt with the new rows.
                _browser.bidBrowser.UpdateTree();
                _browser.bidBrowser.Refresh();
            }
            return added;
        }
    }
}
