/*
 * Computes, for Revit rooms, the opening area of their doors and windows and the finished and
 * rough floor elevations, and writes them into room parameters the user picks. Both commands take
 * the same path: check that a saved rule parameter set exists, gather rooms with their related
 * doors, windows and floors through LoadConfigurationData, which also rebuilds the dataTables pick
 * lists, then deserialize the set against those tables and run CalculateArea or CalculateFloors.
 * Configuration builds the tables in config mode and shows an editable grid dialog, reloading it
 * while it reports a changed configuration, and saves the set on OK. The grid handlers tint and
 * lock dependent rows and open a picker for rows backed by a dataset. The dataTables field is
 * shared state: every deserialization and the default set need it filled first.
 */
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Geometry;
using Tallenex.Gui.Forms;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Common.Interfaces;
using FenveRex.Extentions.Common.Serializations;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.Common.StorageClasses;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System;
using System.Windows.Forms;
using NordeMex.Global;
using NordeMex.ElementUtils.GeometryUtils;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using FenveRex.Extentions.Resources.ML;
using Color = System.Drawing.Color;

namespace FenveRex.Extentions.Calculate.Areas
{
    /// <summary>
    /// One instance serves the commands for the document taken at construction. The two commands
    /// and Configuration are the entry points; every other member is a helper or a grid handler
    /// they wire up, and the dataTables field carries the pick lists from LoadConfigurationData to
    /// deserialization, to the defaults and to the picker.
    /// </summary>
    public class AreasCalculator : IMulticonfigurationController
    {
        #region variables
        /// <summary>
        /// Kept for the selection lookup in GetRoomsData; the document itself is cached separately
        /// below.
        /// </summary>
        private UIApplication _uiApp;
        /// <summary>
        /// Read once in the constructor, so every later command on this instance reads and writes
        /// this document, whatever document is active by then.
        /// </summary>
        private Document _document;
        /// <summary>
        /// Only cleared in the Configuration loop in this class. ChangeConfigurationName and
        /// GetConfigurationName read through it inside try blocks, so while it is null they land in
        /// their catch and return false or an empty string.
        /// </summary>
        private FenveRex.Extentions.Common.Forms.FormRuleParameterSetSet _formRuleParameterSetSet = null;
        /// <summary>
        /// Passed to the configuration dialog; nothing else in this class reads it.
        /// </summary>
        private string _transactionName;
        /// <summary>
        /// Storage key of the saved configuration. The first existence check in each command
        /// appends .xml, while DeserializeRuleParameterSet, Serialize and the set-of-sets calls
        /// pass it bare.
        /// </summary>
        string _serializationName = "_AreasCalculator5";
        string _multiconfigurationFolder = "AC5";
        /// <summary>
        /// Null until LoadConfigurationData runs, and replaced by a fresh DataSet on each pass.
        /// Each table is named after one of the rule parameter names below, and deserialization,
        /// InitDefaultSet and the picker all read it.
        /// </summary>
        System.Data.DataSet dataTables;

        #region  "RuleparameterNames"

        /// <summary>
        /// Each of these strings is both the name of a rule parameter in the set and, for the
        /// list-backed ones, the name of its table in dataTables; GetRow and GetRuleParameter find
        /// rows by them, so changing a value changes both lookups.
        /// </summary>
        public static string DoorsMaterial_RuleParameterName = "DoorsMaterial";
        public static string FloorsMaterial_RuleParameterName = "FloorsMaterial";
        public static string IncludedDoors_RuleParameterName = "IncludedDoors";
        public static string IncludedWindows_RuleParameterName = "IncludedWindows";
        public static string RoomsNameExcluded_RuleParameterName = "RoomsNameExcluded";
        public static string RoomParameter_RuleParameterName = "RoomParameter";
        public static string RoomParameter4FloorAltitudeTop_RuleParameterName = "RoomParameter4FloorAltitude";
        public static string RoomParameter4FloorAltitudeRough_RuleParameterName = "RoomParameter4FloorAltitudeRough";
        public static string WidthHeightDoors_RuleParameterName = "WidthHeightDoors";
        public static string WidthHeightWindows_RuleParameterName = "WidthHeightWindows";
        public static string WindowsMaterial_RuleParameterName = "WindowsMaterial";
        #endregion

        #endregion

        #region  "Constructors"
        /// <summary>
        /// Reads the active UI document at once, so an open document is needed at construction;
        /// nothing else is loaded until a command runs.
        /// </summary>
        public AreasCalculator(UIApplication uiApp, string transactionName)
        {
            _transactionName = transactionName;
            _uiApp = uiApp;
            _document = _uiApp.ActiveUIDocument.Document;        

        }

        /// <summary>
        /// Area command: checks that a saved configuration exists, gathers rooms from the selection
        /// or the whole document, rebinds the saved set to freshly built tables, checks that a room
        /// area parameter is chosen, then writes each room's opening area.
        /// </summary>
        public Autodesk.Revit.UI.Result CommandUpdateArea()
        {
            try
            {
                // This first read only checks that a saved set exists. The working set is read
                // again below, after the tables it binds to have been built.
                var rpset = RuleParameterSet.Deserialize(_serializationName + ".xml");
                if (rpset == null)
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageCannotLoadConfigurationData"), MessageBoxIcon.Exclamation, true, false);

                    // Without a saved set the command stops before any room is gathered, so
                    // Configuration has to have been saved at least once.
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // Filled by LoadConfigurationData with one list per room and category; canceled
                // tells a user cancel apart from having no rooms, so only the latter shows a
                // message.
                List<RelatedElementsList> rel = null;
                var canceled = false;
                // trySelected true uses the selected rooms when there are any; config false
                // gathers rooms and limits the material tables to elements linked to them.
                if (LoadConfigurationData(ref rel, true, ref canceled, false) != Autodesk.Revit.UI.Result.Succeeded)
                {
                    if (!canceled)
                    {
                        MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageNoDataToProcess"), MessageBoxIcon.Exclamation, true, false);
                    }
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // Deserializing needs dataTables, which LoadConfigurationData fills. So this read
                // must come after that call.
                rpset = DeserializeRuleParameterSet();
                if (rpset == null)
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageCannotLoadConfigurationData"), MessageBoxIcon.Exclamation, true, false);
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // An empty choice here stops the run before anything is written. CalculateArea
                // repeats this lookup, but only this check shows the user a message.
                var rpInfo = rpset.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (rpInfo == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message004), MessageBoxIcon.Exclamation, true, false);
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // Returns Succeeded once CalculateArea returns, even when no opening counted for
                // any room.
                CalculateArea(rel, rpset);


                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Any exception is only logged, with no message to the user, and the command
                // reports Failed.
                DebugUtils.WriteLine(" CommandUpdateArea()  ", ex);
            }
            return Autodesk.Revit.UI.Result.Failed;
        }
        /// <summary>
        /// Elevation command: the same steps as the area command, but it needs both elevation
        /// parameters chosen and runs CalculateFloors.
        /// </summary>
        public Autodesk.Revit.UI.Result CommandUpdateFloorElevations()
        {
            try
            {
                var rpset = RuleParameterSet.Deserialize(_serializationName + ".xml");
                if (rpset == null)
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageCannotLoadConfigurationData"), MessageBoxIcon.Exclamation, true, false);

                    return Autodesk.Revit.UI.Result.Failed;
                }
                List<RelatedElementsList> rel = null;
                var canceled = false;
                if (LoadConfigurationData(ref rel, true, ref canceled, false) != Autodesk.Revit.UI.Result.Succeeded)
                {
                    if (!canceled)
                    {
                        MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageNoDataToProcess"), MessageBoxIcon.Exclamation, true, false);
                    }
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // As in the area command, this read has to follow LoadConfigurationData, since the
                // set binds to the tables that call builds.
                rpset = DeserializeRuleParameterSet();
                if (rpset == null)
                {
                    MessageBoxUtilities.ShowMessage1(Tallenex.Mui.Localization.GetString("messageCannotLoadConfigurationData"), MessageBoxIcon.Exclamation, true, false);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // The two elevation parameters are checked in turn, so only the first missing one
                // is reported on a run.
                var rpInfo1 = rpset.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (rpInfo1 == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message005), MessageBoxIcon.Exclamation, true, false);
                    return Autodesk.Revit.UI.Result.Failed;
                }

                

                var rpInfo2 = rpset.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (rpInfo2 == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message003), MessageBoxIcon.Exclamation, true, false);
                    return Autodesk.Revit.UI.Result.Failed;
                }
                // CalculateFloors writes only rooms that have at least one floor list; a room
                // whose floors hold none of the chosen materials gets the finished elevation but
                // keeps its rough value.
                CalculateFloors(rel, rpset);
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" CommandUpdateFloorElevations()  ", ex);
            }
            return Autodesk.Revit.UI.Result.Failed;
        }
        /// <summary>
        /// Configuration: builds document-wide pick lists, shows the grid dialog and saves the
        /// edited set when the user confirms.
        /// </summary>
        public Result Configuration()
        {
            try
            {
                List<RelatedElementsList> rel = null;
                var canceled = false;
                // trySelected false and config true: no rooms are gathered, materials come from
                // every door, window and floor, and the room name table is filled.
                if (LoadConfigurationData(ref rel, false, ref canceled, true) != Autodesk.Revit.UI.Result.Succeeded)
                {
                    return Autodesk.Revit.UI.Result.Failed;
                }

                RuleParameterSet rpset;
                FormExtendedRuleParameters f;
                // The dialog is shown again each time it reports a changed configuration, so the
                // set is reloaded from storage. Any other exit code ends the loop.
                while (true)
                {
                    rpset = DeserializeRuleParameterSet();
                    // With no stored set, the defaults are built from the freshly loaded tables
                    // and saved at once, so the next read finds them.
                    if (rpset == null) { rpset = InitDefaultSet(); rpset.Serialize(_serializationName); }

                    // A new dialog is built on each pass of the loop, so the handlers below are
                    // attached to that dialog only.
                    f = new FormExtendedRuleParameters(rpset, _transactionName, false, _document, null);

                    f.HideButtons();
                    f.LocateOnMousePoint = true;
                    f.Height = 420;
                    // Clicks on dataset rows open the material or room name picker in
                    // dgData_CellClick.
                    f.ExternalCellClickEventHandler += dgData_CellClick;
                    // ValidateRuleParameterSet sets Cancel when any of the three room parameters
                    // is unset, and also when it throws.
                    f.ExternalFormValidator += ValidateRuleParameterSet;
                    // Every formatting event restyles all dependent rows, so tint and lock follow
                    // the checkbox values.
                    f.dgData.CellFormatting += dgData_CellFormatting;
                    // The progress window is hidden before the modal dialog so it does not sit
                    // over the grid.
                    Progress.Hide();
                    f.ShowDialog();
                    // ExitCode is read after ShowDialog returns; only ConfigurationWasChanged
                    // leads to another pass, which deserializes the stored set again rather than
                    // keeping the one just edited.
                    var exitCodes = f.ExitCode;
                    if (exitCodes != NordeMex.Global.FormExitCodes.ConfigurationWasChanged) { break; }

                    // Cleared before the next pass of the loop.
                    _formRuleParameterSetSet = null;



                }
                // The set is saved only when the dialog is closed with OK.
                if (f.DialogResult == DialogResult.OK)
                {
                    // rpset is the set from the last pass, the one the confirmed dialog edited.
                    rpset.Serialize(_serializationName);
                    return Autodesk.Revit.UI.Result.Succeeded;

                }

                // Closing the dialog any other way returns Failed and saves nothing.
                return Autodesk.Revit.UI.Result.Failed;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Configuration()  ", ex);
            }
            return Autodesk.Revit.UI.Result.Failed;
        }

        /// <summary>
        /// The whole grid's styling is refreshed on every cell format event, so the rows follow the
        /// checkbox values while the user edits.
        /// </summary>
        private void dgData_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // sender is the grid; if the cast gives null, SetGridApearance fails inside its own
            // try and only logs.
            var dgv = sender as DataGridView;
            SetGridApearance(ref dgv);
        }
        /// <summary>
        /// Applies the same row styling as the formatting handler to the grid of a dialog passed as
        /// sender; a sender of any other type is ignored.
        /// </summary>
        private void f_Shown(object sender, EventArgs e)
        {
            var f = sender as FormExtendedRuleParameters;
            if (f == null) { return; }
            SetGridApearance(ref f.dgData);
        }
        /// <summary>
        /// Looks up six rows by rule parameter name on each call. If any is missing, GetRow returns
        /// null, the first use throws, and the catch leaves the rest of the styling as it was.
        /// </summary>
        private void SetGridApearance(ref DataGridView dataGridView)
        {
            try
            {
                var rowDoorsIncluded = GetRow(dataGridView, IncludedDoors_RuleParameterName);
                var rowDoorsWidthHeight = GetRow(dataGridView, WidthHeightDoors_RuleParameterName);
                var rowDoorsMaterial = GetRow(dataGridView, DoorsMaterial_RuleParameterName);

                var rowWindowsIncluded = GetRow(dataGridView, IncludedWindows_RuleParameterName);
                var rowWindowsWidthHeight = GetRow(dataGridView, WidthHeightWindows_RuleParameterName);
                var rowWindowsMaterial = GetRow(dataGridView, WindowsMaterial_RuleParameterName);

                // When width times height is used, the material row is tinted to show it is
                // ignored. When the category is not included, both dependent rows are tinted and
                // width times height is locked.
                if (System.Convert.ToBoolean(rowDoorsIncluded.Cells["Value"].Value) && System.Convert.ToBoolean(rowDoorsWidthHeight.Cells["Value"].Value))
                {
                    // Included with width times height on: the size row stays editable and the
                    // material row turns pink, since the area then comes from the size and not
                    // from materials.
                    rowDoorsWidthHeight.DefaultCellStyle.BackColor = Color.White;
                    rowDoorsWidthHeight.Cells["Value"].ReadOnly = false;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = Color.LightPink;

                }
                else if (System.Convert.ToBoolean(rowDoorsIncluded.Cells["Value"].Value))
                {
                    // Included with width times height off: both rows white and the size row
                    // editable, so the material choice is the one in use.
                    rowDoorsWidthHeight.DefaultCellStyle.BackColor = Color.White;
                    rowDoorsWidthHeight.Cells["Value"].ReadOnly = false;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = Color.White;
                }
                else
                {
                    // Not included: the size row is locked and both rows are pink. The material
                    // row is only tinted, not locked; dgData_CellClick refuses to open its picker
                    // instead.
                    rowDoorsWidthHeight.DefaultCellStyle.BackColor = Color.LightPink;
                    rowDoorsWidthHeight.Cells["Value"].ReadOnly = true;
                    rowDoorsMaterial.DefaultCellStyle.BackColor = Color.LightPink;
                }

                // Convert.ToBoolean turns a null cell into false and parses True or False text;
                // any other text throws, which the catch logs.
                if (System.Convert.ToBoolean(rowWindowsIncluded.Cells["Value"].Value) && System.Convert.ToBoolean(rowWindowsWidthHeight.Cells["Value"].Value))
                {
                    rowWindowsWidthHeight.DefaultCellStyle.BackColor = Color.White;
                    rowWindowsWidthHeight.Cells["Value"].ReadOnly = false;
                    rowWindowsMaterial.DefaultCellStyle.BackColor = Color.LightPink;

                }
                else if (System.Convert.ToBoolean(rowWindowsIncluded.Cells["Value"].Value))
                {
                    rowWindowsWidthHeight.DefaultCellStyle.BackColor = Color.White;
                    rowWindowsWidthHeight.Cells["Value"].ReadOnly = false;
                    rowWindowsMaterial.DefaultCellStyle.BackColor = Color.White;
                }
                else
                {
                    rowWindowsWidthHeight.DefaultCellStyle.BackColor = Color.LightPink;
                    rowWindowsWidthHeight.Cells["Value"].ReadOnly = true;
                    rowWindowsMaterial.DefaultCellStyle.BackColor = Color.LightPink;
                }
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" SetGridApearance(ref DataGridView dataGridView)  ", ex);
            }
            
        }
        /// <summary>
        /// Works from CurrentCell rather than the event's row and column, so the row acted on is
        /// the one the grid made current.
        /// </summary>
        private void dgData_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                var dgv = sender as DataGridView;
                if (dgv == null) { return; }
                // Clicks on rows of other kinds do nothing. Only rows backed by a dataset open the
                // picker.
                var rp = dgv.CurrentCell.OwningRow.Cells["RuleParameter"].Value as RuleParameter;
                // Boolean rows, separators and rows whose source is not a dataset pass through
                // untouched.
                if ((rp != null) && (rp.DataSource != null) && rp.DataSource.DataSourceType == DataSourceDataType.DataSet)
                {
                    if (rp.Name == DoorsMaterial_RuleParameterName)
                    {
                        var rowDoorsIncluded = GetRow(dgv, IncludedDoors_RuleParameterName);
                        var rowDoorsWidthHeight = GetRow(dgv, WidthHeightDoors_RuleParameterName);
                        var rowDoorsMaterial = GetRow(dgv, DoorsMaterial_RuleParameterName);
                        // The material picker opens only when doors are included and width times
                        // height is off, so the material choice is actually used.
                        if (!System.Convert.ToBoolean(rowDoorsIncluded.Cells["Value"].Value)) { return; }
                        if (System.Convert.ToBoolean(rowDoorsWidthHeight.Cells["Value"].Value)) { return; }
                    }
                    // Same guard for windows as for doors: included and measured by materials,
                    // else the click is ignored.
                    if (rp.Name == WindowsMaterial_RuleParameterName)
                    {
                        var rowWindowsIncluded = GetRow(dgv, IncludedWindows_RuleParameterName);
                        var rowWindowsWidthHeight = GetRow(dgv, WidthHeightWindows_RuleParameterName);
                        var rowWindowsMaterial = GetRow(dgv, WindowsMaterial_RuleParameterName);


                        if (!System.Convert.ToBoolean(rowWindowsIncluded.Cells["Value"].Value)) { return; }
                        if (System.Convert.ToBoolean(rowWindowsWidthHeight.Cells["Value"].Value)) { return; }
                    }
                    // The picker gets the rule parameter's dataset by reference, the source table
                    // name and the Selected table name; after OK, the Selected table of that
                    // dataset is read back as the chosen rows.
                    var f = new FenveRex.Extentions.Common.Controls.SelectForm(ref rp.DataSource.DataSet, rp.DataSource.DataTableName, FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameterSet.Selected_TableName);
                    var name = "Material";
                    // The room exclusion row uses the same picker, with a different column header.
                    if (rp.DataSource.DataTableName == RoomsNameExcluded_RuleParameterName) { name = "Room Name"; }
                    // Only the FamilyTypeName column is shown, under the header chosen above.
                    f.VisibleColumns = new string[] { "FamilyTypeName", };
                    f.VisibleColumnsHeaders = new string[] { name };
                    f.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
                    f.HidePanelMove();
                    // Modal; the grid handler waits here until the picker closes.
                    var dr = f.ShowDialog();
                    if (dr == DialogResult.OK)
                    {
                        // The chosen values are rebuilt from scratch from the Selected table,
                        // replacing the earlier choice.
                        rp.DataSource.ValueStrings = new List<string>();
                        foreach (DataRow dr2 in rp.DataSource.DataSet.Tables[FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameterSet.Selected_TableName].Rows)
                        {
                            // Each Selected row gives the value of the data source's DisplayName
                            // column, so ValueStrings holds display names, which CalculateArea
                            // matches to face material names, CalculateFloors resolves to
                            // materials and IsIncluedInCalculations matches to room names.
                            rp.DataSource.ValueStrings.Add(dr2[rp.DataSource.DisplayName].ToString());
                        }
                        // The joined text goes into both the rule parameter and the grid cell, so
                        // the saved set and the display agree.
                        rp.ValueString = rp.DataSource.ValueStrings_ToString();
                        dgv.CurrentCell.OwningRow.Cells["Value"].Value = rp.ValueString;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" dgData_CellClick(object sender, DataGridViewCellEventArgs e)  ", ex);
            }

        }
        /// <summary>
        /// Returns null when no row has that name or a row has no RuleParameter. Callers
        /// dereference the result without checking.
        /// </summary>
        private DataGridViewRow GetRow(DataGridView dataGridView, string rpName)
        {
            try
            {
                // Scans rows in order and returns the first whose RuleParameter name matches; the
                // string comparison is exact and case-sensitive.
                foreach (DataGridViewRow dg in dataGridView.Rows)
                {
                    var rp = dg.Cells["RuleParameter"].Value as RuleParameter;
                    if (rp.Name == rpName)
                    {
                        return dg;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetRow(DataGridView dataGridView, string rpName)  ", ex);
            }
            return null;



        }
        /// <summary>
        /// The order here sets the row order in the dialog: doors, windows, shared room settings,
        /// then floors. Both categories start included and measured by width times height.
        /// </summary>
        private RuleParameterSet InitDefaultSet()
        {
            // Called only when no stored set exists; it reads dataTables, so the tables must be
            // built before.
            var result = new RuleParameterSet();
            result.CaptionWidth = 200;
            result.RuleParameters = new List<RuleParameter>();
            // Doors
            var rpSeparadorDoors = new RuleParameter();
            // Separator rows are read-only, typed as string, with an empty value; they carry only
            // a caption and no lookup in this class uses their names.
            rpSeparadorDoors.Name = "separatorDoors";
            rpSeparadorDoors.Caption = ML.GetString(Resources.ML.AreasCalculator.labelDoors);
            rpSeparadorDoors.ValueString = "";
            rpSeparadorDoors.SetDataType(typeof(string));
            rpSeparadorDoors.ReadOnly = true;
            rpSeparadorDoors.Separtator = true;
            result.RuleParameters.Add(rpSeparadorDoors);

            var rpDoorsIncluded = new RuleParameter();
            rpDoorsIncluded.Name = IncludedDoors_RuleParameterName;
            rpDoorsIncluded.Caption = ML.GetString(Resources.ML.AreasCalculator.labelIncluded);
            rpDoorsIncluded.SetDataType(typeof(bool));
            // true.ToString() stores True, which Convert.ToBoolean in the grid handlers parses
            // back as on.
            rpDoorsIncluded.ValueString = true.ToString();
            result.RuleParameters.Add(rpDoorsIncluded);

            var rpWidthxHeight = new RuleParameter();
            rpWidthxHeight.Name = WidthHeightDoors_RuleParameterName;
            rpWidthxHeight.Caption = Tallenex.Mui.Localization.GetString("globalCaptionWidthxHeight");
            rpWidthxHeight.SetDataType(typeof(bool));
            // Starting with width times height on means the door material row opens pink and its
            // picker stays closed until the user turns the size option off.
            rpWidthxHeight.ValueString = true.ToString();
            result.RuleParameters.Add(rpWidthxHeight);
            // This call reads dataTables, so LoadConfigurationData must have run first.
            result.AddRuleParameter1(DoorsMaterial_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelDoorsMaterials), this.dataTables.Tables[DoorsMaterial_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            // Windows
            var rpSeparadorWindows = new RuleParameter();
            rpSeparadorWindows.Name = "separatorWindows";
            rpSeparadorWindows.Caption = ML.GetString(Resources.ML.AreasCalculator.labelWindows);
            rpSeparadorWindows.ValueString = "";
            rpSeparadorWindows.SetDataType(typeof(string));
            rpSeparadorWindows.ReadOnly = true;
            rpSeparadorWindows.Separtator = true;
            result.RuleParameters.Add(rpSeparadorWindows);

            var rpIncludedWindows = new RuleParameter();
            rpIncludedWindows.Name = IncludedWindows_RuleParameterName;
            rpIncludedWindows.Caption = ML.GetString(Resources.ML.AreasCalculator.labelIncluded);
            rpIncludedWindows.SetDataType(typeof(bool));
            rpIncludedWindows.ValueString = true.ToString();
            result.RuleParameters.Add(rpIncludedWindows);

            var rpWidthxHeightWindows = new RuleParameter();
            rpWidthxHeightWindows.Name = WidthHeightWindows_RuleParameterName;
            rpWidthxHeightWindows.Caption = Tallenex.Mui.Localization.GetString("globalCaptionWidthxHeight");
            rpWidthxHeightWindows.SetDataType(typeof(bool));
            rpWidthxHeightWindows.ValueString = true.ToString();
            result.RuleParameters.Add(rpWidthxHeightWindows);
            // AddRuleParameter1 builds the rows later read as ValueStrings lists (materials and
            // excluded room names); AddRuleParameter builds the room parameter rows read through a
            // single selected display name.
            result.AddRuleParameter1(WindowsMaterial_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelWindowsMaterial), this.dataTables.Tables[WindowsMaterial_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            var rpSeparadorCommon = new RuleParameter();
            rpSeparadorCommon.Name = "separatorCommon";
            rpSeparadorCommon.Caption = ML.GetString(Resources.ML.AreasCalculator.labelCommonDoorsWindows);
            rpSeparadorCommon.ValueString = "";
            rpSeparadorCommon.SetDataType(typeof(string));
            rpSeparadorCommon.ReadOnly = true;
            rpSeparadorCommon.Separtator = true;
            result.RuleParameters.Add(rpSeparadorCommon);

            // Offers the visible Area instance parameters of rooms gathered in
            // LoadConfigurationData.
            result.AddRuleParameter(RoomParameter_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelRoomParameterArea), dataTables.Tables[RoomParameter_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            // Fed by the room name table, which has rows only when built in config mode.
            result.AddRuleParameter1(RoomsNameExcluded_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelExcludeRoomsNames), this.dataTables.Tables[RoomsNameExcluded_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            var rpSeparadorFloors = new RuleParameter();
            rpSeparadorFloors.Name = "separatorFloors";
            rpSeparadorFloors.Caption = ML.GetString(Resources.ML.AreasCalculator.labelFloors);
            rpSeparadorFloors.ValueString = "";
            rpSeparadorFloors.SetDataType(typeof(string));
            rpSeparadorFloors.ReadOnly = true;
            rpSeparadorFloors.Separtator = true;
            result.RuleParameters.Add(rpSeparadorFloors);
            // Both elevation rows offer the same Length parameters from two copies of one table,
            // so one parameter may be picked for both; CalculateFloors then writes the rough value
            // first and the finished one over it.
            result.AddRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelRoomParameterFloorAltitude), dataTables.Tables[RoomParameter4FloorAltitudeTop_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            result.AddRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelRoomParameterFloorAltitudeRough), this.dataTables.Tables[RoomParameter4FloorAltitudeRough_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");
            result.AddRuleParameter1(FloorsMaterial_RuleParameterName, ML.GetString(Resources.ML.AreasCalculator.labelFloorsMaterial), this.dataTables.Tables[FloorsMaterial_RuleParameterName], "FamilyTypeName", "Index", "FamilyTypeName", "Element", "");

            return result;
        }

        /// <summary>
        /// Binds the stored set to the current dataTables, so it must run after
        /// LoadConfigurationData. A null result makes Configuration build and save the defaults.
        /// </summary>
        private RuleParameterSet DeserializeRuleParameterSet()
        {
            return RuleParameterSet.Deserialize(_serializationName, null, dataTables, _document, null);
        }
        /// <summary>
        /// Same binding for the set of sets, with an optional existing set passed through; the null
        /// check returns the same value either way.
        /// </summary>
        public RuleParameterSetSet DeserializeRuleParameterSetSet(RuleParameterSetSet rpss = null)
        {
            RuleParameterSetSet result = null;
            result = RuleParameterSetSet.Deserialize(_serializationName, null, dataTables, _document, rpss);
            if (result == null) { return null; }
            return result;
        }

        /// <summary>
        /// Refreshes the dialog's sets, renames the set of sets and saves it under the
        /// serialization name; any exception, including a null field, gives false.
        /// </summary>
        public bool ChangeConfigurationName(string newName)
        {
            try
            {
                // RefreshSets comes first so the name is set on the dialog's current set of sets.
                _formRuleParameterSetSet.RefreshSets();
                var rpss = _formRuleParameterSetSet.RuleParameterSetSet;
                rpss.Name = newName;
                rpss.Serialize(_serializationName);
                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ChangeConfigurationName(string newName)  ", ex, this);
            }
            return false;
        }

        /// <summary>
        /// Name of the set of sets held by the set dialog, or an empty string when it cannot be
        /// read.
        /// </summary>
        public string GetConfigurationName()
        {
            try
            {
                var rpss = _formRuleParameterSetSet.RuleParameterSetSet;
                return rpss.Name;

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetConfigurationName()  ", ex, this);
            }
            return string.Empty;
        }
        #endregion
        #region "Data comission"
        /// <summary>
        /// Builds dataTables, the source for every pick list in the dialog. In run mode it also
        /// returns the rooms with their doors, windows and floors in rel.
        /// </summary>
        public Result LoadConfigurationData(ref List<RelatedElementsList> rel, bool trySelected, ref bool canceled, bool config = false)
        {
            try
            {
                // The progress window opens here; Configuration hides it before its dialog, and
                // GetRoomsData switches it to a marquee when done.
                FenveRex.Extentions.Utilities.ProgressUtilities.ShowByCode("messgeUpdatingProject");
                List<Material> DorMaterialsL = null;
                List<Material> WinMaterialsL = null;
                List<Material> FloMaterialsL = null;
                // rnL stays null in run mode, which leaves the room name table empty.
                List<string> rnL = null;
                // In config mode no rooms are gathered and rel stays null. Only the pick lists for
                // the dialog are built.
                if (config)
                {
                    DorMaterialsL = GetMaterialsFromFaces(BuiltInCategory.OST_Doors);
                    WinMaterialsL = GetMaterialsFromFaces(BuiltInCategory.OST_Windows);
                    FloMaterialsL = GetMaterialsFromFloors();
                    rnL = GetRoomNames();
                }
                else
                {

                    // A run (not config) only lists materials found on the elements linked to the
                    // rooms being processed. Config lists materials from every door, window and
                    // floor in the document.
                    rel = GetRoomsData(trySelected, ref canceled);
                    if ((rel == null) || (rel.Count == 0)) { return Result.Failed; }


                    // AdditionalObject holds the BuiltInCategory boxed by GetRoomsData; unboxing
                    // it here splits the lists by category. An object of another type would throw
                    // and end loading as Failed.
                    var relDoorsL = rel.Select(item => new { item, bic = (BuiltInCategory)item.AdditionalObject })
                       .Where(a => a.bic == BuiltInCategory.OST_Doors)
                       .Select(a => a.item).ToList();
                    // Door materials come only from faces of doors related to gathered rooms.
                    DorMaterialsL = GetMaterialsFromFaces(relDoorsL);


                    var relFloorsL = rel.Select(item => new { item, bic = (BuiltInCategory)item.AdditionalObject })
                   .Where(a => a.bic == BuiltInCategory.OST_Floors)
                   .Select(a => a.item).ToList();
                    FloMaterialsL = GetMaterialsFromFloors(relFloorsL);

                    var relWindowsL = rel.Select(item => new { item, bic = (BuiltInCategory)item.AdditionalObject })
                       .Where(a => a.bic == BuiltInCategory.OST_Windows)
                       .Select(a => a.item).ToList();
                    WinMaterialsL = GetMaterialsFromFaces(relWindowsL);
                }

                // A new DataSet each call; tables are added in a fixed order but found later by
                // name, not by position.
                dataTables = new System.Data.DataSet();
                // The room name table takes its structure from the element info helper and is
                // filled by hand below.
                var dtdT = ElementInfoCS.GetElementsDataStructure();
                dtdT.TableName = RoomsNameExcluded_RuleParameterName;
                // The room name table is filled only in config mode. At run time it holds no rows,
                // and saved choices are matched by name through deserialization.
                if (rnL != null)
                {
                    // The index starts at -1 and is raised before each add, so the first name gets
                    // 0; three names give rows 0, 1 and 2.
                    var i = -1;
                    foreach (var roomName in rnL)
                    {
                        i = i + 1;
                        // Each row holds the running index, no element, and the room name three
                        // times, in the column order the structure defines.
                        dtdT.Rows.Add(i, null, roomName, roomName, roomName);
                    }
                }
                dataTables.Tables.Add(dtdT);
                // The material lists are null if their getter failed. Cast would then throw, which
                // the outer catch turns into Failed.
                var dtwD = ElementInfoCS.GetElementsData(DorMaterialsL.Cast<Element>().ToList(), true);
                // Named after the rule parameter so deserialization and InitDefaultSet find it by
                // that name.
                dtwD.TableName = FenveRex.Extentions.Calculate.Areas.AreasCalculator.DoorsMaterial_RuleParameterName;
                dataTables.Tables.Add(dtwD);

                var dtwW = ElementInfoCS.GetElementsData(WinMaterialsL.Cast<Element>().ToList(), true);
                dtwW.TableName = FenveRex.Extentions.Calculate.Areas.AreasCalculator.WindowsMaterial_RuleParameterName;
                dataTables.Tables.Add(dtwW);

                var dtdF = ElementInfoCS.GetElementsData(FloMaterialsL.Cast<Element>().ToList(), true);
                dtdF.TableName = FenveRex.Extentions.Calculate.Areas.AreasCalculator.FloorsMaterial_RuleParameterName;
                dataTables.Tables.Add(dtdF);


                // Room Parameters: Length
                var categoryR = NordeMex.ElementUtils.CategoryUtils.GetCategory(_document, BuiltInCategory.OST_Rooms);
                // Visible instance parameters of the room category whose type is Length; each
                // entry's Key is used as the name and its Value fills the second column.
                var interestParametersRoom = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_document, categoryR, ParameterType.Length, false, true, false);
                // The document needs at least one visible instance parameter of each type on
                // rooms. Without it there is nothing to write to and loading fails.
                if ((interestParametersRoom == null) || (interestParametersRoom.Count == 0))
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message001), MessageBoxIcon.Exclamation, true, false);
                    return Result.Failed;
                }
                var uFRooms = ParameterInfo.GetElementsDataStructure4ParameterInfo();
                uFRooms.TableName = RoomParameter4FloorAltitudeTop_RuleParameterName;
                // This index starts at 0 and is raised first, so the first parameter row gets 1,
                // unlike the room name table, which starts at 0.
                var iRoom = 0;
                foreach (var parameter in interestParametersRoom)
                {
                    iRoom = iRoom + 1;
                    uFRooms.Rows.Add(iRoom, parameter.Value, parameter.Key, parameter.Key, parameter.Key);
                }

                dataTables.Tables.Add(uFRooms);

                // DataTable.Copy duplicates structure and rows, so the rough elevation row offers
                // the same Length parameters in a table of its own.
                var uArea2 = uFRooms.Copy();
                uArea2.TableName = FenveRex.Extentions.Calculate.Areas.AreasCalculator.RoomParameter4FloorAltitudeRough_RuleParameterName;
                dataTables.Tables.Add(uArea2);

                // Room Parameters: Area
                var categoryR2 = NordeMex.ElementUtils.CategoryUtils.GetCategory(_document, BuiltInCategory.OST_Rooms);
                // Same search with the Area type, for the opening area parameter.
                var interestParametersRoom2 = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_document, categoryR2, ParameterType.Area, false, true, false);
                if ((interestParametersRoom2 == null) || (interestParametersRoom2.Count == 0))
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message001), MessageBoxIcon.Exclamation, true, false);
                    return Result.Failed;
                }
                var uRooms = ParameterInfo.GetElementsDataStructure4ParameterInfo();
                uRooms.TableName = RoomParameter_RuleParameterName;
                var iRoom2 = 0;
                foreach (var parameter in interestParametersRoom2)
                {
                    iRoom2 = iRoom2 + 1;
                    uRooms.Rows.Add(iRoom2, parameter.Value, parameter.Key, parameter.Key, parameter.Key);
                }

                dataTables.Tables.Add(uRooms);

                // Succeeded only after all seven tables are added. An early Failed after the
                // Length or Area check leaves dataTables partly built.
                return Result.Succeeded;

            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" LoadConfigurationData(ref List<RelatedElementsList> rel, bool trySelected, ref bool canceled, bool config = false)  ", ex);
            }
            return Result.Failed;
        }
        /// <summary>
        /// Collects the distinct materials used in the compound layers of every floor type placed
        /// in the document. Invalid ids and ids that are not materials are skipped.
        /// </summary>
        private List<Material> GetMaterialsFromFloors()
        {

            try
            {

                // Every element of the floor category; the as-cast below skips any that are not
                // Floor instances.
                var floors = NordeMex.ElementUtils.CollectorUtils.GetElementsOfCategory(_document, BuiltInCategory.OST_Floors);
                var molist = new List<Material>();
                var idsL = new List<ElementId>();

                foreach (var ele in floors)
                {
                    var floor = ele as Autodesk.Revit.DB.Floor;
                    if (floor != null)
                    {

                        // Layers come from the floor's type, so floors sharing a type give the
                        // same material ids, which the Contains check keeps once.
                        var cstruc = CompoundStructureLayerUtils.GetCompoundStructureLayers(floor.FloorType);
                        foreach (var st in cstruc)
                        {
                            if ((st.MaterialId != ElementId.InvalidElementId) && !idsL.Contains(st.MaterialId))
                            {
                                idsL.Add(st.MaterialId);
                            }
                        }

                    }

                }
                // With no ids found the result is an empty list, not null; null comes only from an
                // exception.
                if (idsL.Count > 0)
                {
                    foreach (var id in idsL)
                    {
                        // Ids that resolve to something other than a Material are dropped.
                        var materil = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, id) as Material;
                        if (materil != null)
                        {
                            molist.Add(materil);
                        }

                    }
                }
                return molist;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMaterialsFromFloors()  ", ex);
            }
            return null;

        }
        /// <summary>
        /// Collects the distinct face materials of every element in the category. Each material
        /// appears once, in the order it was first met.
        /// </summary>
        private List<Material> GetMaterialsFromFaces(BuiltInCategory builtInCategory)
        {

            try
            {

                // Every element of the category in the document, as used in config mode.
                var elements = NordeMex.ElementUtils.CollectorUtils.GetElementsOfCategory(_document, builtInCategory);
                var molist = new List<Material>();
                var idsL = new List<ElementId>();

                foreach (var ele in elements)
                {
                    // All faces of the element's geometry; a face with no material has
                    // InvalidElementId and is skipped below.
                    var faces = NordeMex.Geometry.FaceUtils.GetFacesAll(ele);
                    foreach (var fac in faces)
                    {
                        if ((fac.MaterialElementId != ElementId.InvalidElementId) && !idsL.Contains(fac.MaterialElementId))
                        {
                            idsL.Add(fac.MaterialElementId);
                        }
                    }

                }
                if (idsL.Count > 0)
                {
                    foreach (var id in idsL)
                    {
                        var materil = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, id) as Material;
                        if (materil != null)
                        {
                            molist.Add(materil);
                        }

                    }
                }
                    return molist;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMaterialsFromFaces(BuiltInCategory builtInCategory)  ", ex);
            }
            return null;

        }
        /// <summary>
        /// Same as the document-wide version, limited to floors in the given lists. Elements that
        /// are not floors are ignored.
        /// </summary>
        private List<Material> GetMaterialsFromFloors(List<RelatedElementsList> relDoorsL)
        {
            try
            {
                var molist = new List<Material>();
                var idsL = new List<ElementId>();

                // Flattens the related elements of every list given; an element listed under two
                // rooms is visited twice, but its ids are kept once.
                foreach (var ele1 in relDoorsL.SelectMany(rel => rel.RelatedElements, (rel, o) => o))
                {
                    var floor = ele1 as Floor;
                    if (floor != null)
                    {

                        var cstruc = CompoundStructureLayerUtils.GetCompoundStructureLayers(floor.FloorType);
                        foreach (var st in cstruc)
                        {
                            if ((st.MaterialId != ElementId.InvalidElementId) && !idsL.Contains(st.MaterialId))
                            {
                                idsL.Add(st.MaterialId);
                            }
                        }

                    }
                }
                if (idsL.Count > 0)
                {
                    foreach (var id in idsL)
                    {
                        var materil = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, id) as Material;
                        if (materil != null)
                        {
                            molist.Add(materil);
                        }

                    }
                }
                return molist;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMaterialsFromFloors(List<RelatedElementsList> relDoorsL)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Distinct face materials of the elements in the given lists. Returns null if anything
        /// throws.
        /// </summary>
        private List<Material> GetMaterialsFromFaces(List<RelatedElementsList> relDoorsL)
        {
            try
            {
                var molist = new List<Material>();
                var idsL = new List<ElementId>();

                // Same flattening as the floor version; a door listed for two rooms is read twice,
                // its materials kept once.
                foreach (var ele1 in relDoorsL.SelectMany(rel => rel.RelatedElements, (rel, o) => o))
                {
                    var faces = NordeMex.Geometry.FaceUtils.GetFacesAll(ele1);
                    foreach (var fac in faces)
                    {
                        if ((fac.MaterialElementId != ElementId.InvalidElementId) && !idsL.Contains(fac.MaterialElementId))
                        {
                            idsL.Add(fac.MaterialElementId);
                        }
                    }
                }
                if (idsL.Count > 0)
                {
                    foreach (var id in idsL)
                    {
                        var materil = NordeMex.ElementUtils.CollectorUtils.GetElement(_document, id) as Material;
                        if (materil != null)
                        {
                            molist.Add(materil);
                        }

                    }
                }
                return molist;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMaterialsFromFaces(List<RelatedElementsList> relDoorsL)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Writes into the chosen room field the total opening area of the included doors and
        /// windows for each room, by size or by material faces.
        /// </summary>
        private void CalculateArea(List<RelatedElementsList> relatedElementsList, RuleParameterSet ruleParameterSet)
        {
            // A null choice ends the method quietly; the command has already checked it and shown
            // a message.
            var rpInfo = ruleParameterSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            if (rpInfo == null) { return; }
            var rpName = rpInfo.Name;
            // The four switches are read once and apply to every room.
            var includedDoors = ruleParameterSet.GetValueBoolean(FenveRex.Extentions.Calculate.Areas.AreasCalculator.IncludedDoors_RuleParameterName);
            var includedWindows = ruleParameterSet.GetValueBoolean(IncludedWindows_RuleParameterName);
            var whDoors = ruleParameterSet.GetValueBoolean(FenveRex.Extentions.Calculate.Areas.AreasCalculator.WidthHeightDoors_RuleParameterName);
            var whWindows = ruleParameterSet.GetValueBoolean(WidthHeightWindows_RuleParameterName);
            // Material and exclusion rule parameters are passed whole; their ValueStrings are read
            // per opening.
            var rpDoorMaterials = ruleParameterSet.GetRuleParameter(DoorsMaterial_RuleParameterName);
            var rpWindowMaterials = ruleParameterSet.GetRuleParameter(WindowsMaterial_RuleParameterName);
            var rpRoomsNameExcluded = ruleParameterSet.GetRuleParameter(RoomsNameExcluded_RuleParameterName);

            // One room can own up to three lists: doors, windows and floors. Grouping by UniqueId
            // brings them together so the room is written once.
            var roomsL = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId }).Select(a => a.uid).Distinct().ToList();
            // Rooms with no door, window or floor list are absent from relatedElementsList and
            // keep their old value.
            foreach (var rUId in roomsL)
            {
                // Scans the whole list again for each room, so the work grows with rooms times
                // lists.
                var rpPart1 = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId }).Where(a => a.uid == rUId).Select(a => a.item).ToList();
                // All lists for one room share the same MainElement, so the first list gives the
                // room.
                var room = rpPart1.FirstOrDefault().MainElement;
                // The sum runs over the door and window lists of this room. Each opening is judged
                // on its own against the exclusion list.
                var nR = 0.0;
                foreach (var rel in rpPart1)
                {

                    // Lists of a category switched off in the grid are passed over whole.
                    if (IsIncluedInCalculations(rel, includedDoors, includedWindows))
                    {
                        foreach (var ele1 in rel.RelatedElements)
                        {
                            var familyInstance = ele1 as FamilyInstance;
                            // Only family instances that pass the room and exclusion test are
                            // measured.
                            if ((familyInstance != null) && IsIncluedInCalculations(familyInstance, rpRoomsNameExcluded, (room as Room)))
                            {
                                // True when this list's category is measured by width times
                                // height.
                                if (CalculateWH(rel, whDoors, whWindows))
                                {
                                    double width = 0;
                                    double height = 0;
                                    BeamUtils.GetWidthAndHeight(familyInstance, ref width, ref height);
                                    // Width times height is in the document's internal units, so
                                    // the area is in square internal length units. Example: 3 by 7
                                    // gives 21.
                                    nR = nR + (width * height);
                                }
                                else
                                {
                                    // The chosen material names for the list's category.
                                    var matNames = GetMaterialsValueStrings(rel, rpDoorMaterials, rpWindowMaterials);
                                     if (matNames!=null)
                                    {
                                        var sol = new List<Solid>();
                                        // Material names are matched by the material name of each
                                        // face, so two materials with the same name count as the
                                        // same one.
                                        NordeMex.ElementUtils.GeometryUtils.SolidExtensionUtils.GetSolids(ele1, ref sol, true);
                                        // Each chosen name adds its own largest matching face for
                                        // every solid of the opening.
                                        foreach (var s in matNames)
                                        {
                                            foreach (var solid in sol)
                                            {
                                                var fs = FaceUtils.GetFacesAll(solid);
                                                // For each chosen material only the single largest
                                                // face on each solid with that material is added.
                                                // The idea is to take one side of the panel, not the
                                                // whole surface.
                                                var ffa = fs.Select(item => new { item, matName = NordeMex.ElementUtils.ElementInfoUtils.GetFaceMaterialName(_document, item) }).Select(a => new { faceInfo = a, area1 = a.item.Area }).OrderByDescending(a => a.area1).Where(a => a.faceInfo.matName == s).Select(a => new { a.area1, a.faceInfo.item });
                                                // Example: a solid with faces of a chosen material
                                                // of 1.8, 1.8 and 0.2 adds 1.8; a second chosen
                                                // material found on a face of 0.5 adds 0.5, giving
                                                // 2.3 for that solid.
                                                var nnR = 0.0;
                                                // When no face of the solid has the material, 0 is
                                                // added.
                                                if (ffa.Count() > 0)
                                                {
                                                    nnR = ffa.First().area1;
                                                }
                                                nR = nR + nnR ;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }


                }
                // The room field is always written, with 0 when no opening counted, so older
                // values are overwritten.
                ParameterUtils.SetParameterValue(room, rpName, nR);
            }
        }

        /// <summary>
        /// Decides whether one opening counts for one room, from the opening's from-room and
        /// to-room and the excluded names; any exception gives false.
        /// </summary>
        private bool IsIncluedInCalculations(FamilyInstance familyInstance, RuleParameter rpRoomsNameExcluded, Room room)
        {
            try
            {
                // An element that is not a Room never counts.
                if (room == null) { return false; }
                var ruid = room.UniqueId;
                var isFrom = false;
                var isTo = true;
                bool sideOne = true;
                // The exclusion list is the ValueStrings chosen in the picker; matching against it
                // is exact text.
                var roomnameL = rpRoomsNameExcluded.DataSource.ValueStrings;
                string roomname = ParameterUtils.GetParameterValueString(room, BuiltInParameter.ROOM_NAME);
                // A room whose own name is in the exclusion list never gets an opening area from
                // here.
                foreach (var rn in roomnameL)
                {
                    if (rn == roomname) { return false; }
                }
                if (familyInstance.FromRoom == null)
                {
                    // With no from-room, the from-side flag is false from the start and can only
                    // make the result depend on the to-side.
                    isTo = false;
                }
                else
                {
                    // Despite its name, isFrom ends up true when this room is on either side of
                    // the opening. Only openings that touch the room get past the check below.
                    if (familyInstance.FromRoom.UniqueId == ruid) { isFrom = true; }
                }
                if (familyInstance.ToRoom == null)
                {
                    sideOne = false;
                }
                else
                {
                    if (familyInstance.ToRoom.UniqueId == ruid) { isFrom = true; }
                }

                // Traces for room R with no side excluded: from R to room S gives true xor true,
                // so false; from R to no room gives true xor false, so true; from S to R with S
                // excluded gives false xor true, so true.
                if (!isFrom) { return false; }
                if (isTo)
                {
                    // Here isTo stands for the from-room side: it stays true only when a from-room
                    // exists and its name is not excluded.
                    string roomNameFrom = ParameterUtils.GetParameterValueString(familyInstance.FromRoom, BuiltInParameter.ROOM_NAME);
                    foreach (var rn in roomnameL)
                    {
                        if (rn == roomNameFrom)
                        {
                            isTo = false;
                            break;
                        }
                    }
                }
                if (sideOne)
                {
                    // sideOne stands for the to-room side in the same way: present and not
                    // excluded.
                    string roomNameTo = ParameterUtils.GetParameterValueString(familyInstance.ToRoom, BuiltInParameter.ROOM_NAME);
                    foreach (var rn in roomnameL)
                    {
                        if (rn == roomNameTo)
                        {
                            sideOne = false;
                            break;
                        }
                    }
                }
                // Exclusive or: the opening counts only when exactly one side has a room that is
                // present and not excluded. An opening between two included rooms, or between two
                // excluded ones, adds nothing.
                return isTo ^ sideOne;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IsIncluedInCalculations(FamilyInstance familyInstance, RuleParameter rpRoomsNameExcluded, Room room)  ", ex);
            }
            // Any exception, such as a null exclusion rule parameter, counts the opening out.
            return false;
        }

        /// <summary>
        /// Writes two room fields from the floors found under each room: the finished elevation and
        /// the rough elevation down to the chosen material.
        /// </summary>
        private void CalculateFloors(List<RelatedElementsList> relatedElementsList, RuleParameterSet ruleParameterSet)
        {
            
            // The material rule parameter's ValueStrings drive the rough elevation search.
            var rpFloorMaterial = ruleParameterSet.GetRuleParameter(FloorsMaterial_RuleParameterName);
            var rpOffsetTop = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            // rpNameAdvance receives the top parameter's name and is written with the finished
            // elevation; rpNameElevation receives the rough one.
            var rpNameAdvance = rpOffsetTop.Name;
            var rpOffsetRough = ruleParameterSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
            var rpNameElevation = rpOffsetRough.Name;
            // One pass per distinct room, as in CalculateArea.
            var roomsL = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId }).Select(a => a.uid).Distinct().ToList();
            foreach (var rUId in roomsL)
            {
                // Left lazy, so each use below rescans the lists.
                var rpPart1 = relatedElementsList.Select(item => new { item, uid = item.MainElement.UniqueId }).Where(a => a.uid == rUId).Select(a => a.item);
                var room = rpPart1.FirstOrDefault().MainElement;
                // Faces gathered for the room across all its floor lists.
                var ela = new List<PointAndElement>();
                foreach (var rel in rpPart1)
                {
                    // Door and window lists are passed over.
                    if ((BuiltInCategory)rel.AdditionalObject == BuiltInCategory.OST_Floors)
                    {
                        foreach (var ele1 in rel.RelatedElements)
                        {
                            var lfs = FaceUtils.GetFacesAll(ele1);
                            foreach (var lf in lfs)
                            {
                                var pf = lf as Autodesk.Revit.DB.PlanarFace;
                                // Only planar faces whose normal is parallel to Z, within 0.001,
                                // count as floor surfaces. Top and bottom faces both pass this
                                // test.
                                if ((pf != null) && VectorUtils.IsCollinearVectors(pf.Normal, Autodesk.Revit.DB.XYZ.BasisZ, 0.001))
                                {
                                    // For a face with a vertical normal, the origin's Z is the
                                    // face's height, which the ordering below uses.
                                    ela.Add(new PointAndElement(pf.Origin, ele1));
                                }
                            }


                        }
                        // Faces are taken highest first, so the first floor that yields a material
                        // match is the uppermost one. Ela is declared outside the rel loop and is
                        // never cleared, so faces from earlier floor lists for this room stay in
                        // the ordering.
                        var facesFromTop = ela.Select(item => new { item, z = item.Point.Z }).OrderByDescending(a => a.z).Select(a => a.item);
                        // Fresh for each floor list, so a floor is handled once per list.
                        var handledFloors = new Dictionary<string, double>();
                        if (facesFromTop.Count() > 0)
                        {
                            // The highest face overall gives both the finished elevation and the
                            // starting value of the rough one.
                            var elaf = facesFromTop.FirstOrDefault();
                            var roomElevation = elaf.Point.Z;
                            var nRoomElevation = elaf.Point.Z;
                            var nRoomAdvance = 0.0;
                            var nRoomAdvances = new List<double>();
                            foreach (var floorFace in facesFromTop)
                            {
                                // Each face carries its floor, so the floor's type and layers can
                                // be read.
                                var floor = floorFace.Element as Autodesk.Revit.DB.Floor;
                                // The dictionary stops a floor being handled twice when several of
                                // its horizontal faces are in the list. Only the first, and so
                                // highest, face of each floor is used.
                                if (!handledFloors.ContainsKey(floor.UniqueId))
                                {

                                    // Reset for each new floor, so after the loop the list belongs
                                    // to the last floor handled.
                                    nRoomAdvances = new List<double>();
                                    nRoomElevation = floorFace.Point.Z;
                                    handledFloors.Add(floor.UniqueId, floorFace.Point.Z);
                                    // Each chosen material name is resolved to a Material through
                                    // the data source; names that do not resolve are skipped.
                                    foreach (var mn in rpFloorMaterial.DataSource.ValueStrings)
                                    {
                                        var materil = rpFloorMaterial.DataSource.GetObjectValueByName(mn) as Material;
                                        if ((materil != null) && (floor != null))
                                        {
                                            nRoomAdvance = 0;
                                            // Compared by integer id value against each layer's
                                            // material id.
                                            var floorMaterialId = materil.Id.IntegerValue;
                                            var floorStructure = CompoundStructureLayerUtils.GetCompoundStructureLayers(floor.FloorType);
                                            if ((floorStructure != null) && (floorStructure.Count > 0))
                                            {
                                                // Layers are walked from the first compound layer
                                                // onward, adding each width until the chosen
                                                // material is met. The width of the matching layer
                                                // itself is left out, so the depth runs to the top
                                                // of that layer.
                                                foreach (var ly in floorStructure)
                                                {

                                                    if (ly.MaterialId.IntegerValue == floorMaterialId)
                                                    {
                                                        nRoomAdvances.Add(nRoomAdvance);
                                                        break;
                                                    }
                                                    // Example: widths 0.02 then 0.08 with the chosen
                                                    // material second records 0.02; with no matching
                                                    // layer nothing is recorded for that material.
                                                    nRoomAdvance = nRoomAdvance + ly.Width;
                                                }
                                            }
                                        }

                                    }
                                    // Stop at the first floor that holds any chosen material.
                                    // Lower floors then do not change the rough elevation.
                                    if (nRoomAdvances.Count > 0)
                                    {
                                        break;
                                    }
                                }
                            }
                            // With several chosen materials in the same floor, the shallowest one
                            // sets the rough elevation.
                            var minRoomAdvances = nRoomAdvances.OrderBy(item => item);
                            // If no floor matched, the list of the last floor handled is empty and
                            // the rough parameter is left unwritten.
                            if ((minRoomAdvances != null) && (minRoomAdvances.Count() > 0))
                            {
                                // Rough elevation = top face Z of the first floor that has a
                                // chosen material, minus the smallest summed width of the layers
                                // listed above that material. Example: top 10.0, layers 0.05 and
                                // 0.10 above the chosen one, so the rough value is 10.0 - 0.15 =
                                // 9.85.
                                ParameterUtils.SetParameterValue(room, rpNameElevation, (nRoomElevation - minRoomAdvances.First()));
                            }
                            // Finished elevation is always the highest horizontal floor face found
                            // for the room, whether or not any chosen material matched.
                            ParameterUtils.SetParameterValue(room, rpNameAdvance, roomElevation);
                          
                        }
                    }

                }
          

            }
        }

        /// <summary>
        /// True only for a door list with doors measured by size, or a window list with windows
        /// measured by size. Floors and any other category give false.
        /// </summary>
        private bool CalculateWH(RelatedElementsList rel, bool whDoors, bool whWindows)
        {
            // Reads the category boxed in AdditionalObject; an object of another type makes the
            // cast throw.
            switch ((BuiltInCategory)rel.AdditionalObject)
            {
                case BuiltInCategory.OST_Doors:
                    if (whDoors)
                    {
                        return true;
                    }
                    break;
                case BuiltInCategory.OST_Windows:
                    if (whWindows)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Returns the door or the window factor by the list's category, and 0 for any other
        /// category.
        /// </summary>
        private double GetFactor(RelatedElementsList rel, double fDoors, double fWindows)
        {
            switch ((BuiltInCategory)rel.AdditionalObject)
            {
                case BuiltInCategory.OST_Doors:
                    return fDoors;
                case BuiltInCategory.OST_Windows:
                    return fWindows;
            }
            return 0;
        }
        /// <summary>
        /// Only door and window lists can count toward the opening area. Floor lists always give
        /// false.
        /// </summary>
        private bool IsIncluedInCalculations(RelatedElementsList rel, bool includeDoors, bool includeWindows)
        {
            // Same unboxing of the list's category as in CalculateWH.
            switch ((BuiltInCategory)rel.AdditionalObject)
            {
                case BuiltInCategory.OST_Doors:
                    if (includeDoors)
                    {
                        return true;
                    }
                    break;
                case BuiltInCategory.OST_Windows:
                    if (includeWindows)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Resolves a material name through the door or window data source by the list's category;
        /// null for other categories or on an exception.
        /// </summary>
        private Material GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)
        {
            try
            {
                switch ((BuiltInCategory)rel.AdditionalObject)
                {
                    case BuiltInCategory.OST_Doors:
                        return rpDoorMaterials.DataSource.GetObjectValueByName(materialName) as Material;

                    case BuiltInCategory.OST_Windows:
                        return rpWindowMaterials.DataSource.GetObjectValueByName(materialName) as Material;

                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Gathers, for each placed room, one list each of doors, windows and floors found around
        /// it, tagging each list with its category. Returns null on cancel, when there are no
        /// rooms, or on an exception.
        /// </summary>
        private List<RelatedElementsList> GetRoomsData(bool trySelected, ref  bool canceled)
        {
            try
            {
                List<Element> listAll = null;
                if (trySelected)
                {
                    // Selected rooms are used when there are any. With no selection, every room in
                    // the document is taken.
                    listAll = NordeMex.ElementUtils.SelectionUtils.GetElementsSelected(_uiApp, BuiltInCategory.OST_Rooms, typeof(Autodesk.Revit.DB.Architecture.Room));
                }
                if ((listAll == null) || (listAll.Count == 0))
                {
                    // Every spatial element, kept only when it is a Room; areas and spaces are
                    // dropped.
                    var eles = NordeMex.ElementUtils.CollectorUtils.GetElementsOfClass(_document, typeof(SpatialElement));
                    listAll = eles.Where(item => item is Autodesk.Revit.DB.Architecture.Room).ToList();

                }

                if ((listAll == null) || (listAll.Count == 0))
                {
                    // The message names the room category by its label in this document.
                    var msg = Tallenex.Mui.Localization.GetString("messageNoRelatedElements", FenveRex.Extentions.Utilities.Utilities.GetLabelFor(_document, BuiltInCategory.OST_Rooms));
                    MessageBoxUtilities.ShowMessage1(msg, MessageBoxIcon.Exclamation, true, false);
                    return null;
                }
                var rel = new List<RelatedElementsList>();

                // Progress Bar master
                var noz = listAll.Count;
                // sn is the total, shown after the running count, as in 3 / 12.
                var sn = noz.ToString();
                Progress.ShowCancelButton();
                var n = 0;
                // One step per room, including rooms later skipped for having no area.
                Progress.ProgressInit(noz);
                foreach (var ele in listAll)
                {
                    n = n + 1;
                    // Progress Bar racordar
                    Progress.ProgressNext();
                    Progress.SetComment(n.ToString() + " / " + sn);
                    // When the user cancels, null is returned with canceled set, so the callers
                    // leave without showing the "no data" message.
                    if (Progress.WasTerminatedByUser)
                    {
                        canceled = true;
                        rel = null;
                        return null;
                    }

                    var room = ele as Autodesk.Revit.DB.Architecture.Room;
                    // Rooms with an area of 0.001 or less are skipped, so rooms that are not
                    // placed or not enclosed give no lists.
                    if ((room != null) && (room.Area > 0.001))
                    {
                        // Errors for one room fall into the empty catch below: lists already added
                        // for that room stay, the rest are lost, and the next room goes on.
                        try
                        {
                            // The room's location point; its Z is the reference for the floor
                            // search.
                            var lp = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(ele);
                            var rlpz = lp.Z;
                            // Doors and windows are found by the room's bounding box. An opening
                            // whose box touches the room's box is listed even if it opens into
                            // another room. IsIncluedInCalculations later drops openings that are
                            // not linked to this room.
                            var fec = NordeMex.ElementUtils.FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(ele, true);
                            // OfCategory narrows this collector in place, so windows need a new
                            // collector below.
                            fec.OfCategory(BuiltInCategory.OST_Doors);
                            var doors = new FenveRex.Extentions.Common.StorageClasses.RelatedElementsList(room);
                            // The category is stored as the list's tag; every later switch reads
                            // it back from AdditionalObject.
                            doors.AdditionalObject = BuiltInCategory.OST_Doors;

                            foreach (var ele1 in fec)
                            {
                                // Only family instances go into the list.
                                var el = ele1 as Autodesk.Revit.DB.FamilyInstance;
                                if (el != null)
                                {
                                    doors.AddRelatedElement(ele1);
                                }
                            }
                            // Empty lists are not added, so a room with no doors adds no door
                            // list.
                            if (doors.RelatedElements.Count > 0)
                            {
                                rel.Add(doors);
                            }

                            fec = NordeMex.ElementUtils.FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(ele, true);
                            fec.OfCategory(BuiltInCategory.OST_Windows);
                            var windows = new FenveRex.Extentions.Common.StorageClasses.RelatedElementsList(room);
                            windows.AdditionalObject = BuiltInCategory.OST_Windows;

                            foreach (var ele1 in fec)
                            {
                                var el = ele1 as Autodesk.Revit.DB.FamilyInstance;
                                if (el != null)
                                {
                                    windows.AddRelatedElement(ele1);
                                }
                            }
                            if (windows.RelatedElements.Count > 0)
                            {
                                rel.Add(windows);
                            }
                            // Floors search
                            var boxMin = new Autodesk.Revit.DB.XYZ(lp.X, lp.Y, lp.Z - 3.5);
                            // A box with no width in X and Y: a vertical segment through the room
                            // point from 3.5 below to 2 above, in the document's internal length
                            // units.
                            var boxMax = new Autodesk.Revit.DB.XYZ(lp.X, lp.Y, lp.Z + 2);
                            fec = NordeMex.ElementUtils.FilteredElementCollectorUtils.GetFilteredElementCollectorByBoundingBoxXYZ(_document, boxMin, boxMax, true);
                            // Narrowed to floor elements of the Floor class.
                            fec.OfCategory(BuiltInCategory.OST_Floors).OfClass(typeof(Autodesk.Revit.DB.Floor));
                            var floors = new FenveRex.Extentions.Common.StorageClasses.RelatedElementsList(room);
                            floors.AdditionalObject = BuiltInCategory.OST_Floors;

                            foreach (var ele1 in fec)
                            {
                                var floor = ele1 as Autodesk.Revit.DB.Floor;
                                if (floor != null)
                                {
                                    var faceSb = FaceUtils.GetFacesAll(floor);
                                    // A floor is kept only if some planar face lies within 2 of
                                    // the room point in Z. Non-planar faces get -99000 and are
                                    // therefore never within range.
                                    var fba = faceSb.Select(item => new { item, pf = item as PlanarFace })
                                        .Select(a => new { face = a, pfo = (a.pf == null ? null : a.pf.Origin) })
                                        .Select(a => new { origin = a, pfoZ = (a.pfo == null ? -99000 : a.pfo.Z) })
                                        .Select(a => new { elevation = a, dist = Math.Abs(rlpz - a.pfoZ) })
                                        .Where(a => a.dist < 2)
                                        .Select(a => a.elevation.origin.face.item);
                                    // Example: with the room point at Z 10, a floor with a face at
                                    // 10 is kept (distance 0); one whose faces are at 7 and 6.5 is
                                    // dropped even though the segment found it.
                                    if (fba.Count()  > 0)
                                    {
                                        floors.AddRelatedElement(ele1);
                                    }
                                }

                            }
                            if (floors.RelatedElements.Count > 0)
                            {
                                rel.Add(floors);
                            }


                        }
                        catch
                        {

                        }




                    }
                }
                // Progress Bar rematar

                FenveRex.Extentions.Utilities.ProgressUtilities.SetProgressMargue(true, true);

                // May be an empty list when no room has related elements; the callers treat that
                // as Failed.
                return rel;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetRoomsData(bool trySelected, ref bool canceled)  ", ex);
            }
            // After an exception the progress goes to marquee mode and null is returned; canceled
            // stays false, so the caller shows its no-data message.
            Progress.ProgressMargue();
            return null;
        }

        /// <summary>
        /// Control the types of valids parameters
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValidateRuleParameterSet(object sender, CancelEventArgs e)
        {
            // The sender is expected to be the rule parameter set; any other sender throws on the
            // first lookup, and the catch cancels.
            try
            {
                var rpSet = sender as RuleParameterSet;
                // Checks the three room parameters in order: area, finished elevation, rough
                // elevation; the first unset one is reported and ends the check.
                var rpInfo = rpSet.GetRuleParameter(RoomParameter_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (rpInfo == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message004), MessageBoxIcon.Exclamation, true, false);
                    e.Cancel = true;
                    return;
                }
                var rpInfo1 = rpSet.GetRuleParameter(RoomParameter4FloorAltitudeTop_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (rpInfo1 == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message005), MessageBoxIcon.Exclamation, true, false);
                    e.Cancel = true;
                    return;
                }
                var rpInfo2 = rpSet.GetRuleParameter(RoomParameter4FloorAltitudeRough_RuleParameterName).DataSource.GetObjectValueBySelectedDisplayName() as ParameterInfo;
                if (rpInfo2 == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.GetString(Resources.ML.AreasCalculator.message003), MessageBoxIcon.Exclamation, true, false);
                    e.Cancel = true;
                    return;
                }
                // All three are set, so the dialog may accept.
                e.Cancel = false;
                return;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ValidateRuleParameterSet(object sender, System.ComponentModel.CancelEventArgs e)  ", ex);
            }
            // An exception keeps the dialog from accepting.
            e.Cancel = true;
        }
        private List<string> GetRoomNames()
        {
            try
            {
                // Rooms with no name are left out, and the names are returned sorted and without
                // repeats.
                var roomsL = NordeMex.ElementUtils.CollectorUtils.GetElementsOfCategory(_document, BuiltInCategory.OST_Rooms).Select(item => new { item, name = ParameterUtils.GetParameterValueString(item, BuiltInParameter.ROOM_NAME) })
                    .OrderBy(a => a.name).Where(a => !String.IsNullOrEmpty(a.name)).Select(a => a.name).Distinct().ToList();
                return roomsL;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetRoomNames()  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null for any category other than doors or windows. The caller then skips the
        /// material path.
        /// </summary>
        private List<string> GetMaterialsValueStrings(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials)
        {
            try
            {
                // Switch on the boxed category, as in the other helpers.
                switch ((BuiltInCategory)rel.AdditionalObject)
                {
                    case BuiltInCategory.OST_Doors:
                        return rpDoorMaterials.DataSource.ValueStrings;

                    case BuiltInCategory.OST_Windows:
                        return rpWindowMaterials.DataSource.ValueStrings;

                }
            }
            catch (Exception ex)
            {
                // The log text names GetMaterial, so entries from this method show under that
                // name.
                DebugUtils.WriteLine(" GetMaterial(RelatedElementsList rel, RuleParameter rpDoorMaterials, RuleParameter rpWindowMaterials, string materialName)  ", ex);
            }
            return null;
        }




        #endregion


        #region "Interface Implementation"

        public String GetLibraryLocation()
        {
            throw new NotImplementedException("GetLibraryLocation not implemented");
        }
        public String GetSerializationName()
        {
            throw new NotImplementedException("GetSerializationName not implemented");
        }

        public IDefaultConfigurationControler DefaultConfiguration
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion
    }
}
