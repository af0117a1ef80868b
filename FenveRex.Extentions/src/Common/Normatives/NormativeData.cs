/*
 * Finds normative data files under a library folder and its normatives subfolder, lists files or
 * folders as DataTables, and runs a parameter-entry form over them inside a Revit sub-transaction.
 * The constructor fixes the library path and the subfolder. ManageData asks CalculationStandard
 * for a directory, then ProceedFiles builds a file table filtered by prefix and by the optional
 * CategoryId, shows the wizard form, and commits on OK or rolls back otherwise. A second path,
 * Init_PV_A, loads a single-row table for a calculation parameter so that GetMonthValue can read
 * monthly columns from it. Elements and CategoryId are public state that callers set before
 * ManageData to shape the form and the file list.
 */
using Tallenex.Mui;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DataReader;
using FenveRex.Extentions.Common.Forms;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;
using NordeMex.Global;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FenveRex.Extentions.Common.Normatives
{
    public class NormativeData
    {
        /// <summary>
        /// When null, both forms are built without elements; otherwise this list is passed to their
        /// constructors.
        /// </summary>
        public List<Element> Elements = null;

        private UIApplication _uiApp;
        private Document _document;
        //--
        private string _libraryPath;
        /// <summary>
        /// Default subfolder, replaced only when the constructor receives a non-null folder name.
        /// </summary>
        private string _subFolder = GlobalConstantsBid.Global_Normatives;
        /// <summary>
        /// Set once in the constructor and used as the base of every listing method;
        /// GetFileNameByCalculationParameterName builds its own path instead.
        /// </summary>
        private string _libraryPathNormatives;
        //--
        public int CategoryId = -1;

        /// <summary>
        /// Filled only by Init_PV_A together with _PV_A_ParameterName; GetMonthValue reads both.
        /// </summary>
        private DataTable _dt_PV_A;
        private string _PV_A_ParameterName;
        public static string PV_A_FileNamePrefix = "PV_A_";
        //--
        public static string CP_FileNamePrefix = "CP_";


        /// <summary>
        /// Reads ActiveUIDocument.Document at once, so an active document must be open. An empty
        /// folder name is not null, so it replaces the default and the combined path becomes the
        /// library path itself.
        /// </summary>
        public NormativeData(UIApplication uiApp, string libraryPath, string normativeFolderName = null)
        {
            if (normativeFolderName != null)
            {
                _subFolder = normativeFolderName;
            }
            _uiApp = uiApp;
            _document = _uiApp.ActiveUIDocument.Document;
            _libraryPath = libraryPath;
            _libraryPathNormatives = Path.Combine(_libraryPath, _subFolder);
        }
        /// <summary>
        /// Returns Cancelled when no directory is chosen or an exception occurs; otherwise it
        /// returns the result of ProceedFiles.
        /// </summary>
        public Result ManageData(string filePrefix, string formCaption)
        {
            try
            {
                string dir = CalculationStandard.GetDirectory(_document, _libraryPathNormatives, true, true);
                if (dir != null)
                {
                    // The directory is combined again with _libraryPathNormatives in
                    // GetNormativeFilesDataTable; Path.Combine returns a rooted second argument
                    // unchanged, so both a folder name and a full path resolve.
                    return ProceedFiles(dir, filePrefix, formCaption);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ManageData()  ", ex);
            }
            return Result.Cancelled;
        }

        /// <summary>
        /// Returns null when the folder has no files or cannot be listed. A table with zero rows
        /// means files exist but none passed the filters.
        /// </summary>
        public DataTable GetNormativeFilesDataTable(string dirNorm, string filePrefix)
        {
            DataTable dt = null;

            try
            {
                string dir = Path.Combine(_libraryPathNormatives, dirNorm);

                // Directory.GetFiles throws for a missing folder; the outer catch then leaves dt
                // null.
                string[] allFiles = Directory.GetFiles(dir);

                if (allFiles.Length == 0)
                {
                    return null;
                }

                dt = new DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add("Files");
                dt.Columns.Add("WizzardStep", typeof(string));

                foreach (string file in allFiles)
                {
                    try
                    {
                        string fileName = Path.GetFileName(file);
                        // The comparison is case-sensitive: prefix "CP_" matches "CP_Heat.txt" but
                        // not "cp_Heat.txt". A name shorter than the prefix makes Substring throw,
                        // and the inner catch skips that file.
                        if (fileName.Substring(0, filePrefix.Length) == filePrefix)
                        {
                            if (CategoryId != -1)
                            {
                                // A file whose name cannot be parsed into a category throws and is
                                // skipped by the inner catch.
                                int category = (int)DataReaderData.FileNameInfoData.Init(fileName).Category;
                                if (category == CategoryId)
                                {
                                    // Row holds the full path, the file name with extension, and
                                    // the step name derived from that name.
                                    dt.Rows.Add(file, fileName, GetWizzardStepName(fileName));
                                }
                            }
                            else
                            {
                                dt.Rows.Add(file, fileName, GetWizzardStepName(fileName));
                            }
                        }
                    }
                    catch { }
                }

                // Only DefaultView is sorted; dt.Rows keeps the directory listing order, and that
                // is the order in which ProceedFiles reads row 0.
                dt.DefaultView.Sort = "Files";
                System.GC.Collect();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetDataTable(string dirNorm, string filePrefix)  ", ex);
            }
            return dt;
        }
        /// <summary>
        /// Two columns, full path and name without extension, with no prefix or category filter.
        /// addNone prepends a row with an empty path and the localized None caption. justStructure
        /// returns only that. An empty folder still returns the table instead of null.
        /// </summary>
        public DataTable GetNormativeFilesDataTable(bool addNone = false, bool justStructure = false)
        {
            DataTable dt = null;

            try
            {
                dt = new DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add(GlobalConstants.Name_ColumnName);

                if (addNone)
                {
                    dt.Rows.Add("", Tallenex.Mui.Localization.GetString("globalCaptionNone"));
                }

                if (justStructure)
                    return dt;

                string dir = _libraryPathNormatives;

                // A missing folder throws here; the catch returns the table with its columns and
                // the optional None row.
                string[] allFiles = Directory.GetFiles(dir);

                if (allFiles.Length == 0)
                {
                    return dt;
                }

                // Rows are added in full-path order, so unlike the other overload the row order
                // itself is sorted.
                foreach (string file in allFiles.OrderBy(f => f))
                {
                    try
                    {
                        string fileName = Path.GetFileNameWithoutExtension(file);
                        dt.Rows.Add(file, fileName);
                    }
                    catch { }
                }

                System.GC.Collect();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return dt;
        }
        /// <summary>
        /// Same columns as the file list, but with subfolders. An empty folder returns null, and so
        /// does a missing folder, whose GetDirectories call throws after the table is built; in
        /// both cases any None row is discarded.
        /// </summary>
        public DataTable GetNormativeFoldersDataTable(bool addNone = false)
        {
            DataTable dt = null;

            try
            {
                dt = new DataTable();
                dt.Columns.Add(GlobalConstantsBid.FullPath_ColumnName);
                dt.Columns.Add(GlobalConstants.Name_ColumnName);

                if (addNone)
                {
                    dt.Rows.Add("", Tallenex.Mui.Localization.GetString("globalCaptionNone"));
                }

                string dir = _libraryPathNormatives;

                string[] allFolders = Directory.GetDirectories(dir);

                if (allFolders.Length == 0)
                {
                    return null;
                }

                foreach (string folder in allFolders.OrderBy(f => f))
                {
                    try
                    {
                        string folderName = Path.GetFileName(folder);
                        dt.Rows.Add(folder, folderName);
                    }
                    catch { }
                }

                System.GC.Collect();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return dt;
        }

        /// <summary>
        /// Shows an information message and returns Cancelled when no matching file exists;
        /// otherwise the wizard's result decides between commit and rollback.
        /// </summary>
        private Result ProceedFiles(string dirNorm, string filePrefix, string formCaption)
        {
            try
            {
                DataTable dt = GetNormativeFilesDataTable(dirNorm, filePrefix);

                if (dt == null || (dt != null && dt.Rows.Count == 0))
                {
                    // The localized message receives dirNorm as its format argument.
                    MessageBox.Show(string.Format(Tallenex.Mui.Localization.GetString("messageFilesForNormativeNotFound"), dirNorm) , Tallenex.Mui.Localization.GetString("messageBoxCaptionMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return Result.Cancelled;
                }

                // In the Revit API a SubTransaction can start only inside an open Transaction, so
                // the caller must already have one running on this document.
                SubTransaction t = new SubTransaction(_document);
                t.Start();
                try
                {
                    GeneralParameterCreatorFormWithWizzard paramsForm = null;
                    if(Elements == null)
                    {
                        // Form constructor overload chosen by whether Elements was set.
                        paramsForm = new GeneralParameterCreatorFormWithWizzard(_uiApp, Localization.GetString("globalCaptionProjectData"), dt);
                    }
                    else
                    {
                        paramsForm = new GeneralParameterCreatorFormWithWizzard(_uiApp, Localization.GetString("globalCaptionProjectData"), Elements, dt);
                    }
                    paramsForm.dataReader.UseProjectInfoFilter = true;
                    paramsForm.dataReader.InsertOnlyYellowFieldsToConfigure = true;
                    paramsForm.dataReader.LibraryDirectory = _libraryPath;

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The form opens on the first row in directory listing order.
                        paramsForm.dataReader.InitialFilePath = dt.Rows[0][GlobalConstantsBid.FullPath_ColumnName].ToString();
                    }

                    if (!string.IsNullOrEmpty(formCaption))
                    {
                        paramsForm.Text = formCaption;
                    }

                    paramsForm.CenterForm = true;
                    DialogResult dialogResult = paramsForm.ShowDialog();
                    // Only OK commits; closing or cancelling the form rolls back every change made
                    // during the dialog.
                    if (dialogResult == DialogResult.OK)
                    {
                        t.Commit();
                        return Result.Succeeded;
                    }
                    else
                    {
                        t.RollBack();
                        return Result.Cancelled;
                    }
                }
                catch
                {
                    // Any exception from building or showing the form also rolls back and reports
                    // Cancelled, without logging.
                    t.RollBack();
                    return Result.Cancelled;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ProceedFiles(string dirNorm)  ", ex);
            }
            return Result.Cancelled;
        }
        /// <summary>
        /// Splits the file name on '.', finds the first segment starting with "sn_" in any case,
        /// and returns the segment before it. Example: "CP_Heat.Step2.SN_01.txt" gives segments
        /// CP_Heat, Step2, SN_01, txt, so sn is 2 and the result is "Step2". With no such segment,
        /// or when it is the first segment, sn stays 0 and the first segment is returned, e.g.
        /// "CP_Heat" for "CP_Heat.txt".
        /// </summary>
        private string GetWizzardStepName(string file)
        {
            if (!string.IsNullOrEmpty(file))
            {
                string[] names = file.Split('.');

                int sn = 0;
                for (int j = 0; j < names.Length; j++)
                {
                    if (names[j].ToLower().StartsWith("SN_".ToLower()))
                    {
                        sn = j;
                        break;
                    }
                }
                if (sn != 0) sn = sn - 1;

                return names[sn];
            }
            // Null or empty names get this fixed label.
            return "Undefined Step";
        }
        /// <summary>
        /// Opens the non-wizard form on the file in the double-clicked row, inside its own
        /// sub-transaction. On OK it commits, regenerates the document, and marks the current cell
        /// light green when the form reports that parameter creation ran. All failures are
        /// swallowed.
        /// </summary>
        private void ProceedFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                DataGridView dataGridView = sender as DataGridView;

                if (dataGridView != null)
                {
                    SubTransaction t = new SubTransaction(_document);
                    t.Start();
                    try
                    {
                        GeneralParameterCreatorForm paramsForm = null;
                        if(Elements == null)
                        {
                            paramsForm = new GeneralParameterCreatorForm(_uiApp, Tallenex.Mui.Localization.GetString("globalCaptionProjectData"));
                        }
                        else
                        {
                            paramsForm = new GeneralParameterCreatorForm(_uiApp, Tallenex.Mui.Localization.GetString("globalCaptionProjectData"), Elements);
                        }
                        paramsForm.dataReader.UseProjectInfoFilter = true;
                        paramsForm.dataReader.InsertOnlyYellowFieldsToConfigure = true;
                        paramsForm.dataReader.LibraryDirectory = _libraryPath;
                        // A header click gives RowIndex -1, which throws here after t.Start; the
                        // inner catch then rolls back.
                        paramsForm.dataReader.InitialFilePath = dataGridView.Rows[e.RowIndex].Cells[GlobalConstantsBid.FullPath_ColumnName].Value.ToString();
                        DialogResult dialogResult = paramsForm.ShowDialog();
                        if (dialogResult == DialogResult.OK)
                        {
                            t.Commit();
                            // Regeneration runs after the commit so the document reflects the
                            // changes the form applied.
                            DocumentRefreshUtils.RegenerateDocument(_document);

                            if (paramsForm.CreateProjectParametersRun)
                            {
                                dataGridView.CurrentCell.Style.BackColor = System.Drawing.Color.LightGreen;
                            }
                        }
                        else
                        {
                            t.RollBack();
                        }
                    }
                    catch
                    {
                        t.RollBack();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns null when no file matches, when the file is not in a valid format, or when it
        /// yields no rows.
        /// </summary>
        public DataTable GetDataTableByCalculationParameterName(string fileGroupPrefix, string parameterName)
        {
            try
            {
                string file = GetFileNameByCalculationParameterName(fileGroupPrefix, parameterName);
                if(file == null)
                {
                    return null;
                }

                DataTable dtCP_V = null;
                DataReaderData data = new DataReaderData(_document, file);
                if (data.goodFormat)
                {
                    dtCP_V = data.ToDataTable(_document);
                }
                else
                {
                    return null;
                }

                if (dtCP_V.Rows.Count == 0)
                {
                    return null;
                }

                return dtCP_V;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetDataTableByCalculationParameterName(string fileGroupPrefix, string parameterName)  ", ex);
            }
            return null;
        }

        public string GetFileNameByCalculationParameterName(string fileGroupPrefix, string parameterName)
        {
            try
            {
                // Path comes from CalculationStandard rather than _libraryPathNormatives, so the
                // subfolder given to the constructor does not affect this lookup.
                string libraryPathNormatives = CalculationStandard.GetNormativeLibraryPath(_libraryPath);

                // The extra true flag differs from the call in ManageData; a null directory ends
                // the lookup with null.
                string eDirName = CalculationStandard.GetDirectory(_document, libraryPathNormatives, true, true, true);
                if (eDirName == null)
                {
                    return null;
                }

                string dirNorm = Path.Combine(libraryPathNormatives, eDirName);
                // Searches only *.txt files in the chosen standard directory for the group prefix
                // and parameter name.
                return DataReaderData.FileNameInfoData.GetFileNameByCalculationParameterName(dirNorm, "*.txt", fileGroupPrefix, parameterName);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFileNameByCalculationParameterName(string parameterName)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns an instance only when the lookup yields exactly one row; zero or several rows,
        /// or any failure, give null.
        /// </summary>
        public static NormativeData Init_PV_A(UIApplication uiApp, string libraryLocation, string parameterName)
        {
            try
            {
                NormativeData normativeData = new NormativeData(uiApp, libraryLocation);
                normativeData._PV_A_ParameterName = parameterName;
                normativeData._dt_PV_A = normativeData.GetDataTableByCalculationParameterName(PV_A_FileNamePrefix, normativeData._PV_A_ParameterName);
                if (normativeData._dt_PV_A == null)
                {
                    return null;
                }

                if (normativeData._dt_PV_A.Rows.Count != 1)
                {
                    return null;
                }

                return normativeData;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Init_PV_A  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Must be called on an instance from Init_PV_A, since otherwise _dt_PV_A is null. The
        /// column name is the parameter name plus a two-digit month: "Temp" and 3 give "Temp03",
        /// and 12 gives "Temp12". The DataRow indexer throws ArgumentException for a missing
        /// column, and the cast unboxes, so the stored value must be a double.
        /// </summary>
        public double GetMonthValue(int month)
        {
            string colName = _PV_A_ParameterName + string.Format("{0:00}", month);
            return (double)_dt_PV_A.Rows[0][colName];
        }

        //----------------------
        private string GetDirectory_00()
        {
            try
            {
                // Lists subfolders of _libraryPathNormatives, leaving out names that start with
                // '_', and shows them sorted in a selection dialog. Returns the selected folder
                // name, or null on cancel, error or no single selection.
                string[] dirs = Directory.GetDirectories(_libraryPathNormatives);

                DataTable dt = new DataTable();
                dt.Columns.Add("Directories");
                foreach (string d in dirs)
                {
                    string dName = Path.GetFileName(d);
                    if (dName[0] != '_')//Skip directories starting with '_'
                    {
                        dt.Rows.Add(dName);
                    }
                }
                dt.DefaultView.Sort = "Directories";
                System.GC.Collect();

                using (FormShowData f = new FormShowData(dt.DefaultView, "Project Data - Get Folder",
                DataGridViewSelectionMode.FullRowSelect, new bool[] { true }, new int[] { 250 }, new string[] { "Directories" }, 1, new System.Drawing.Size(350, 300), null))
                {
                    f.ShowDialog();
                    if (f.DialogResult == DialogResult.OK)
                    {
                        DataGridViewSelectedRowCollection rows = f.dataGrid.SelectedRows;
                        // Exactly one selected row is required; any other count falls through to
                        // null.
                        if (rows != null && rows.Count == 1)
                        {
                            return rows[0].Cells["Directories"].Value.ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetDirectory()  ", ex);
            }
            return null;
        }
    }
}
