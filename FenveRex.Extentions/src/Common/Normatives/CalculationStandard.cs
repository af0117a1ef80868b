/*
 * Picks a project's normative standard as the name of a subfolder under the normatives library and
 * keeps it in a Calculation Standard text parameter on Project Information. GetDirectory first
 * reads that parameter into the static _defaultNormative and returns it when asked to. Otherwise
 * it lists the library's subfolders in a picker dialog whose after-shown handler moves the current
 * cell to the stored value. The user's single selected folder is returned and, on request, written
 * back after the shared parameter is created. Because _defaultNormative is static and reset on
 * each call, the handler sees only the value read by the call that opened the dialog.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Normatives
{
  public class CalculationStandard
  {
    public static string CalculationStandard_ParameterName = "Calculation Standard";
    private static string _subFolder = GlobalConstantsBid.Global_Normatives;
    private static string _defaultNormative = null;

    /// <summary>
    /// Appends the fixed normatives subfolder to libraryPath; an exception from Path.Combine, such
    /// as for a null path, is logged and gives null.
    /// </summary>
    public static string GetNormativeLibraryPath(string libraryPath)
    {
      try
      {
        return Path.Combine(libraryPath, _subFolder);
      }
      catch (Exception exc)
      {
        DebugUtils.WriteLine(" GetNormativeLibraryPath(Document document, string libraryPath)  ", exc);
      }
      return null;
    }

    /// <summary>
    /// Always shows the picker, because the stored value is not requested, and writes the choice;
    /// true means the user confirmed exactly one folder.
    /// </summary>
    public static bool SetDirectory(Document document, string libraryPathNormatives)
    {
      try
      {
        string directory = GetDirectory(document, libraryPathNormatives, false, true);
        if (directory != null)
        {
          return true;
        }
      }
      catch (Exception exc)
      {
        DebugUtils.WriteLine(" SetDirectory(Document document, string libraryPathNormatives)  ", exc);
      }
      return false;
    }

    /// <summary>
    /// Same as the full overload with getOnlyExisting false, so a picker can appear.
    /// </summary>
    public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, bool writeProjectInformation)
    {
      return GetDirectory(document,libraryPathNormatives,returnProjectInformation,writeProjectInformation,false);
    }


    /// <summary>
    /// Returns the stored name, null, or the picked folder name depending on the flags; any
    /// failure, including a missing library folder, is logged and gives null.
    /// </summary>
    public static string GetDirectory(Document document, string libraryPathNormatives, bool returnProjectInformation, bool writeProjectInformation, bool getOnlyExisting)
    {
      try
      {
        _defaultNormative = null;
        Parameter parameter = ParameterUtils.GetParameter(document.ProjectInformation,
          CalculationStandard_ParameterName);
        if (parameter != null)
        {
          _defaultNormative = parameter.AsString();
        }

        if (returnProjectInformation && _defaultNormative != null)
        {
          return _defaultNormative;
        }

        // With getOnlyExisting set the dialog is never shown, and if returnProjectInformation is
        // false this returns null even when a value is stored.
        if (getOnlyExisting)
        {
          return null;
        }
        
        string[] directories = Directory.GetDirectories(libraryPathNormatives);
        DataTable dataTable = new DataTable();
        dataTable.Columns.Add("Directories");
        foreach (string directory in directories)
        {
          string directoryName = Path.GetFileName(directory);
          // Folders whose names start with an underscore are hidden; for folders A, _old and B the
          // picker lists A and B, sorted by name.
          if (directoryName[0] != '_')
          {
            dataTable.Rows.Add(directoryName);
          }
        }
        dataTable.DefaultView.Sort = "Directories";
        System.GC.Collect();
        var form = new FormShowData(dataTable.DefaultView, "Project Data - Get Folder",
          DataGridViewSelectionMode.FullRowSelect,
          new bool[] { true }, new int[] { 250 }, new string[] {"Directories"}, 1, new System.Drawing.Size(350,300));
        form.ShowDataAfterShown += new System.EventHandler(GetDirectory_FormAfterShown);
        form.ShowDialog();
        if (form.DialogResult == DialogResult.OK)
        {
          var rowCollection = form.dataGrid.SelectedRows;
          // Cancel, no selection and more than one selected row all fall through to null.
          if (rowCollection != null && rowCollection.Count == 1)
          {
            var result = rowCollection[0].Cells["Directories"].Value.ToString();
            if (writeProjectInformation)
            {
              // Creates the shared text parameter for the Project Information category,
              // regenerates, sets the value and regenerates again. Any error here is swallowed and
              // the picked name is still returned, so the stored value may be unchanged.
              try
              {
                var parameters = new System.Collections.Generic.Dictionary<string, SharedParameters.Definition>();
                CategorySet categorySet = new CategorySet();
                categorySet.Insert(document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation));
                var definitionCS = new SharedParameters.Definition(CalculationStandard_ParameterName,
                  ParameterType.Text, categorySet, true);
                parameters.Add(CalculationStandard_ParameterName, definitionCS);
                SharedParameters.CreateSharedParametersNew(document, "CalculationStandard.txt",
                  "CalculationStandard", parameters, true, false);
                DocumentRefreshUtils.RegenerateDocument(document);
                ParameterUtils.SetParameterValue(document.ProjectInformation, CalculationStandard_ParameterName, result);
                DocumentRefreshUtils.RegenerateDocument(document);
              }
              catch
              {
              }
            }
            return result;
          }
        }
      }
      catch (Exception exc)
      {
        DebugUtils.WriteLine(" GetDirectory()  ", exc);
      }
      return null;
    }

    /// <summary>
    /// Runs after the picker is shown and makes the row whose name equals the stored standard the
    /// current cell; rows whose cell value cannot be read are skipped.
    /// </summary>
    static void GetDirectory_FormAfterShown(object sender, System.EventArgs e)
    {
      try
      {
        if (_defaultNormative != null)
        {
          var form = sender as FormShowData;
          if (form != null)
          {
            foreach (DataGridViewRow row in form.dataGrid.Rows)
            {
              try
              {
                var directory = row.Cells["Directories"].Value.ToString();
                if (directory == _defaultNormative)
                {
                  form.dataGrid.CurrentCell = row.Cells["Directories"];
                  break;
                }
              }
              catch
              {
              }
            }
          }
        }
      }
      catch (Exception exc)
      {
        DebugUtils.WriteLine(" GetDirectory_FormAfterShown(object sender, EventArgs e)  ", exc);
      }
    }
  }
}
