using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.DataReader
{
    /// <summary>
    /// The data reader: a menu (open, add, save, save view) over a BidBrowser that shows the rows
    /// of the open data files (Excel workbooks or tab-separated text files).
    /// </summary>
    public class DataReaderControl : UserControl
    {
        public BidBrowser bidBrowser;
        public List<string> _openFiles = new List<string>();
        public string InitialFilePath;
        public string InitialDirectoryPath;
        public string LibraryDirectory;
        /// <summary>Only files whose name holds this word are offered and opened.</summary>
        public string MustContainWord;
        public object PG_ParameterGroup;
        public Dictionary<string, DataReaderParameterInfo> DataReaderParameterInfo = new Dictionary<string, DataReaderParameterInfo>();
        public bool InsertOnlyYellowFieldsToConfigure;
        public bool UseProjectInfoFilter;
        public UIApplication UiApp;

        private MenuStrip menuStrip;
        public ToolStripMenuItem menuItemFile;
        public ToolStripMenuItem menuItemOpenTemplateDirectory;
        public ToolStripMenuItem menuItemAdd;
        public ToolStripMenuItem menuItemSave;
        public ToolStripMenuItem menuItemSaveView;

        public DataReaderControl()
        {
            bidBrowser = new BidBrowser { Dock = DockStyle.Fill, Name = "bidBrowser" };
            menuStrip = new MenuStrip { Dock = DockStyle.Top };
            menuItemFile = new ToolStripMenuItem("File");
            menuItemOpenTemplateDirectory = new ToolStripMenuItem("Open", null, (s, e) => OpenWithDialog(false));
            menuItemAdd = new ToolStripMenuItem("Add", null, (s, e) => OpenWithDialog(true));
            menuItemSave = new ToolStripMenuItem("Save", null, (s, e) => Save(false));
            menuItemSaveView = new ToolStripMenuItem("Save view", null, (s, e) => Save(true));
            menuItemFile.DropDownItems.AddRange(new ToolStripItem[] { menuItemOpenTemplateDirectory, menuItemAdd, menuItemSave, menuItemSaveView });
            menuStrip.Items.Add(menuItemFile);
            Controls.Add(bidBrowser);
            Controls.Add(menuStrip);
            Load += (s, e) =>
            {
                if (!string.IsNullOrEmpty(InitialFilePath) && File.Exists(InitialFilePath))
                    OpenFile(InitialFilePath, false);
            };
        }

        private void OpenWithDialog(bool add)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.InitialDirectory = !string.IsNullOrEmpty(InitialDirectoryPath) ? InitialDirectoryPath : LibraryDirectory;
                dialog.Filter = "Data files (*.xlsx;*.xls;*.txt)|*.xlsx;*.xls;*.txt";
                if (dialog.ShowDialog() == DialogResult.OK)
                    OpenFile(dialog.FileName, add);
            }
        }

        /// <summary>
        /// Shows the file's rows; with add, they join the rows already shown (same columns).
        /// </summary>
        public void OpenFile(string file, bool add)
        {
            if (!string.IsNullOrEmpty(MustContainWord) && !Path.GetFileName(file).Contains(MustContainWord))
            {
                MessageBox.Show(Localization.GetString("messageFileNameFormating"), Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            DataTable dt;
            string ext = Path.GetExtension(file).ToLower();
            if (ext == ".xlsx" || ext == ".xls")
            {
                List<string> controlerFields = null;
                Dictionary<string, DataReaderParameterInfo> info = null;
                dt = ExcelReadFunctions.OpenExcelFileAndExtractRequiredDataForDataReader(file, ref controlerFields, ref info);
                if (info != null)
                    foreach (var kv in info)
                        DataReaderParameterInfo[kv.Key] = kv.Value;
            }
            else
            {
                DataReaderData data = new DataReaderData(UiApp == null ? null : UiApp.ActiveUIDocument.Document, file);
                dt = data.goodFormat ? data.ToDataTable(null) : null;
            }
            if (dt == null)
                return;
            if (add && bidBrowser.DataTable != null)
            {
                bidBrowser.DataTable.Merge(dt, false, MissingSchemaAction.Ignore);
                dt = bidBrowser.DataTable;
            }
            else
                _openFiles.Clear();
            _openFiles.Add(file);
            bidBrowser.Init(UiApp, dt, new DataReaderBrowserControler(bidBrowser.dataGridView));
        }

        /// <summary>Shows the rows of the named file in place of those shown (the parameter library's data files).</summary>
        public void OpenFileFromString(string file)
        {
            OpenFile(file, false);
        }

        /// <summary>
        /// Writes the rows shown as a tab-separated text file: the open file (save) or a chosen
        /// one with only the visible columns (save view).
        /// </summary>
        private void Save(bool view)
        {
            DataTable dt = bidBrowser.DataTable;
            if (dt == null)
                return;
            string file = _openFiles.Count == 1 && !view && Path.GetExtension(_openFiles[0]).ToLower() == ".txt" ? _openFiles[0] : null;
            if (file == null)
            {
                using (SaveFileDialog dialog = new SaveFileDialog { Filter = "Text (*.txt)|*.txt" })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return;
                    file = dialog.FileName;
                }
            }
            List<DataColumn> columns = dt.Columns.Cast<DataColumn>()
                .Where(c => !view || (bidBrowser.dataGridView.Columns.Contains(c.ColumnName) && bidBrowser.dataGridView.Columns[c.ColumnName].Visible)).ToList();
            List<string> lines = new List<string> { string.Join("\t", columns.Select(c => c.ColumnName)) };
            foreach (DataRow row in dt.Rows)
                lines.Add(string.Join("\t", columns.Select(c => Convert.ToString(row[c], System.Globalization.CultureInfo.InvariantCulture))));
            File.WriteAllLines(file, lines);
        }
    }

    /// <summary>
    /// The grouping of the data reader's grid (the browser's grouping controller): its fields are the grid's columns;
    /// the choice is kept under its own name and is none until the user makes one.
    /// </summary>
    public class DataReaderBrowserControler : BidBrowserSortControler
    {
        public DataReaderBrowserControler(DataGridView dataGridView) : base(dataGridView)
        {
        }

        public override void GetFilter(out DataSerializations.ElementFilter filter, out DataSerializations.ElementFilterSelected filterSelected)
        {
            base.GetFilter(out filter, out filterSelected);
            filter.SerializationName = "_DataReader.xml";
            if (filter.DeserializeSelected() == null)
                filter.SerializeSelected(new DataSerializations.ElementFilterSelected { Fields = new List<string>(), Groups = new List<string>() });
        }
    }
}
