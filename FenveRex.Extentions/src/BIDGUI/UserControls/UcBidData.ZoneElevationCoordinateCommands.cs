/*
 * Context-menu commands for the BID data grid: they move selected MEP spaces into an existing or
 * newly created zone, and write computed elevations, coordinates or framing location marks into a
 * parameter of grid elements. Each command's _Click handler passes its _ClickTask to TaskExecutor,
 * and that task calls one shared worker with a code or enum value that picks the variant. The
 * workers follow one sequence: turn ExecuteUpdater off, read the selection and the target
 * parameter from the grid, open a transaction and apply the change. They then call
 * EndTransaction(false), add any missing grid column and refresh only the touched rows, call
 * EndTransaction(true) in a finally block, and turn ExecuteUpdater back on. The zone command
 * passes one list of project zones through both ChangeSpaceZone overloads, and both of them change
 * that list.
 */
using Tallenex.Mui;
using NordeMex.GlobalConstants;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FenveRex.Extentions.BID;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands;
using FenveRex.Extentions.Forms;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Global;
using TaskExecutor = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls.TaskExecutor;

namespace FenveRex.Extentions.BIDGUI.UserControls
{
    public partial class UcBidData : UserControl
    {
        /// <summary>
        /// Moves the MEP spaces selected in the grid into a zone the user picks, or into a new zone
        /// the user names. It then refreshes the zone and zone-name columns for the spaces that
        /// moved. Every exception is swallowed, so the finally block and the reset of
        /// ExecuteUpdater always run.
        /// </summary>
        public void menuItemSetZone_ClickTask(object sender, EventArgs e)
        {
            // Stays false for the whole command and goes back to true at the end. The catch below
            // swallows every exception, so the reset always runs.
            ExecuteUpdater = false;

            try
            {
                // Only grid rows of the MEP Spaces category are read, and they are then converted
                // to Space objects. If nothing converts, the command does nothing more.
                List<Element> selectedElements = FenveRex.Extentions.BIDGUI.Utils.BidDataUtils.GetSelectedElementsOfCategory(dataGridView, (int)BuiltInCategory.OST_MEPSpaces);
                List<Space> selectedSpaces = SpatialElementUtils.ConvertToSpaces(selectedElements);

                if (selectedSpaces != null && selectedSpaces.Count > 0)
                {
                    // This list is passed by reference into ChangeSpaceZone, which adds new zones
                    // to it and removes deleted ones.
                    List<Zone> zones = CollectorUtils.GetZones(DocumentHolder.CurrentProjectDocument);

                    // Each zone's name is the display text and the Zone object is the value. Two
                    // zones with the same name appear as two separate entries.
                    var spaceZones = zones.Select(item => new KeyValuePair<string, object>(item.Name, item)).ToList();
                    // The extra entry has a null value, so a null SelectedId below means the user
                    // asked for a new zone.
                    spaceZones.Add(new KeyValuePair<string, object>("<" + Localization.GetString("globalCaptionNewZone") + ">", null));

                    var dialog = new FormListSelector(spaceZones);

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The transaction opens only after the dialog returns OK. The finally
                        // block still calls EndTransaction(true) when the dialog is cancelled or
                        // no spaces are selected.
                        StartTransaction(Localization.GetString("menuItemSetZone"));

                        List<Element> processedElements = new List<Element>();
                        bool success = true;

                        if (dialog.SelectedId != null)
                        {
                            // If the selected value is not null but is not a Zone, nothing is
                            // changed and processedElements stays empty.
                            var selectedZone = dialog.SelectedId as Zone;
                            if (selectedZone != null)
                            {
                                // On failure ChangeSpaceZone has already cleared
                                // processedElements, so the refresh block below is skipped after
                                // the message is shown.
                                success = ChangeSpaceZone(selectedSpaces, selectedZone, zones, ref processedElements);
                                if (success == false)
                                {
                                    MessageBox.Show(Localization.GetString("messageUnexpectedErrorTryAgain"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                }
                            }
                        }
                        else
                        {
                            // A failure on this path shows its message inside ChangeSpaceZone.
                            // Cancelling the dialog, or entering an empty name, leaves
                            // processedElements empty.
                            var fgv = new FormGetValue(Localization.GetString("messageEnterNewZoneName"), typeof(String));
                            if (fgv.ShowDialog() == DialogResult.OK)
                            {
                                var newZoneName = fgv.ReturnValue;
                                if (!string.IsNullOrEmpty(newZoneName))
                                {
                                    ChangeSpaceZone(selectedSpaces, newZoneName, zones, ref processedElements);
                                }
                            }
                        }

                        // The refresh runs only when at least one space was actually moved.
                        // EndTransaction(false) is called before the grid columns are touched.
                        if (processedElements != null && processedElements.Count > 0)
                        {
                            EndTransaction(false);

                            // The constant is the fallback column name. It is replaced below when
                            // the built-in parameter label can be resolved.
                            string zoneParameterName = GlobalConstantsBid.ColumnName_Zone;
                            try
                            {
                                // Gets the display label of a built-in parameter that is given by
                                // its raw integer value. An exception or a blank label keeps the
                                // fallback name.
                                string zoneLabel = LabelUtils.GetLabelFor((BuiltInParameter)(-1114384));
                                if (!string.IsNullOrWhiteSpace(zoneLabel))
                                {
                                    zoneParameterName = zoneLabel;
                                }
                            }
                            catch
                            {
                                // ignored
                            }
                            // Both columns are added when missing. If either one was new, the
                            // refresh is told so through zoneColumnAdded || zoneNameColumnAdded.
                            bool zoneColumnAdded = this.AddToSelectedAndAllParametersIfNotExist(zoneParameterName, processedElements);
                            // The second column comes from the zone-name ParameterInfo rather than
                            // from a name string, so it is added through the other
                            // AddToSelectedAndAllParametersIfNotExist overload.
                            bool zoneNameColumnAdded = this.AddToSelectedAndAllParametersIfNotExist(ParameterInfo.GetZoneNameParameterInfo());
                            // Only the processed spaces are refreshed, and only for the zone-name
                            // and zone columns.
                            this.RefreshDataLIGHT(processedElements,
                                new List<string>()
                                {
                                    GlobalConstants.ParameterName_Zone_Name,
                                    zoneParameterName
                                }, zoneColumnAdded || zoneNameColumnAdded);
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Runs on every exit from the try block, including after EndTransaction(false) has
                // already been called on the success path.
                EndTransaction(true);
            }

            ExecuteUpdater = true;
        }

        /// <summary>
        /// Takes every non-null space out of its current zone, adds all of them to the target zone,
        /// and then deletes any previous zone that is left empty and is not the default zone.
        /// processedElements is replaced with the moved spaces, or with an empty list on failure.
        /// Example: zone A holds only spaces S1 and S2, and both move to B. A then has Spaces.Size
        /// 0, so it is removed from zones and deleted from the document.
        /// </summary>
        private bool ChangeSpaceZone(List<Space> selectedSpaces, Zone zone, List<Zone> zones, ref List<Element> processedElements)
        {
            if (selectedSpaces != null && selectedSpaces.Count > 0)
            {
                // Replaces the caller's list through the ref parameter, so earlier contents are
                // dropped.
                processedElements = new List<Element>();
                List<Zone> affectedZones = new List<Zone>();
                SpaceSet spaceSet = new SpaceSet();

                foreach (Space item in selectedSpaces)
                {
                    try
                    {
                        if (item != null)
                        {
                            ElementId itemId = item.Id;
                            // A space goes into the target set before its removal from the old
                            // zone. If that removal throws, the space is still added to the target
                            // zone and counted as processed.
                            spaceSet.Insert(item);
                            processedElements.Add(item);
                            SpaceSet spaceSetToRemove = new SpaceSet();
                            spaceSetToRemove.Insert(item);
                            try
                            {
                                // ElementComparer is used so each previous zone is recorded once,
                                // even when several selected spaces share it.
                                if (!affectedZones.Contains(item.Zone, ElementComparer<Zone>.Instance))
                                {
                                    affectedZones.Add(item.Zone);
                                }

                                // Removes one space at a time. An exception here, for example when
                                // item.Zone is null, is swallowed and the loop goes on.
                                item.Zone.RemoveSpaces(spaceSetToRemove);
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

                if (spaceSet != null && spaceSet.Size > 0)
                {
                    try
                    {
                        // Only Revit's InvalidOperationException is handled. The spaces already
                        // removed from their old zones stay removed inside the open transaction,
                        // and other exception types reach the caller's catch.
                        zone.AddSpaces(spaceSet);
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
                    {
                        DebugUtils.WriteLine(ex);
                        processedElements = new List<Element>();
                        return false;
                    }
                }
                else
                {
                    // No space could be collected, so the target zone is left unchanged and false
                    // is returned.
                    return false;
                }

                // Select is lazy, so Spaces.Size is read during the loop below, after AddSpaces.
                // If the target zone was also a previous zone, it now holds spaces and is kept.
                var delZones = affectedZones.Select(item =>
                                        {
                                            if (item != null && item.Spaces.Size == 0 && !item.IsDefaultZone)
                                            {
                                                return item;
                                            }
                                            return null;
                                        });
                // Non-candidates were mapped to null, so the same test is repeated here before
                // anything is deleted.
                foreach (var item in delZones)
                {
                    if (item != null && item.Spaces.Size == 0 && !item.IsDefaultZone)
                    {
                        // Single requires exactly one entry with this Id in zones. Otherwise it
                        // throws, and the caller's catch swallows the exception.
                        var delZone = zones.Where(localZ => localZ.Id == item.Id).Single();
                        // The shared zones list is trimmed, so the caller's list stays in step
                        // with the document after the delete.
                        zones.Remove(delZone);
                        DocumentHolder.CurrentProjectDocument.DeleteElement(item);
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a zone named newZoneName from the first non-null space's level and phase, then
        /// moves all selected spaces into it through the other overload. Every space goes to that
        /// one zone, whatever level the other spaces are on. Failure is reported here with a
        /// message box.
        /// </summary>
        private void ChangeSpaceZone(List<Space> selectedSpaces, string newZoneName, List<Zone> zones, ref List<Element> processedElements)
        {
            if (selectedSpaces != null && selectedSpaces.Count > 0)
            {
                ElementId phaseId = null;
                Space selectedSpace = null;

                // The loop ends at the first non-null space, because selectedSpace is non-null as
                // soon as it is assigned.
                foreach (Space item in selectedSpaces)
                {
                    try
                    {
                        if (item != null)
                        {
                            // phaseId briefly holds the space Id here. It is overwritten with the
                            // phase Id below before being used.
                            phaseId = item.Id;
                            selectedSpace = item;
                            if (selectedSpace != null)
                            {
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                if (selectedSpace != null)
                {
                    // The phase comes from the space's ROOM_PHASE_ID parameter and is resolved to
                    // a Phase element, so the new zone matches that space's phase.
                    phaseId = selectedSpace.GetParameter(BuiltInParameter.ROOM_PHASE_ID).AsElementId();
                    Phase phase = CollectorUtils.GetElement(DocumentHolder.CurrentProjectDocument, phaseId) as Phase;
                    // The zone is created before the duplicate-name check. It is created even when
                    // it is not added to the list.
                    var zone = DocumentHolder.CurrentProjectDocument.Create.NewZone(selectedSpace.Level, phase);
                    zone.Name = newZoneName;

                    // The new zone joins zones only when no zone with a ZendeZa_BID_Status of 0
                    // already has the same name.
                    if (!zones.Any(z => z.LookupParameter("ZendeZa_BID_Status").AsInteger() == 0 && z.LookupParameter(GlobalConstants.ParameterName_Zone_Name).AsString() == newZoneName))
                    {
                        zones.Add(zone);
                    }

                    // Passes the same zones list, so a zone emptied by the move can be found there
                    // and deleted.
                    bool success = ChangeSpaceZone(selectedSpaces, zone, zones, ref processedElements);
                    if (success == false)
                    {
                        MessageBox.Show("Unexpected Error Ocuured. Pleas try again.");
                    }
                }
            }
        }

        /// <summary>
        /// Each pair of handlers follows one shape: _Click hands its _ClickTask to TaskExecutor for
        /// ModelessDomainName, and the task calls RecalculateElevations with a short code.
        /// </summary>
        public void menuItemCalculateElevationsProjectTop_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateElevationsProjectTop_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateElevationsProjectTop_ClickTask(object sender, EventArgs e)
        {
            // "PT" is passed for the Project Top menu item. The meaning of the code is decided by
            // CalculateElevations.CalculateElevationss.
            RecalculateElevations("PT");
        }

        public void menuItemCalculateElevationsProjectBottom_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateElevationsProjectBottom_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateElevationsProjectBottom_ClickTask(object sender, EventArgs e)
        {
            // "PB" is passed for the Project Bottom menu item.
            RecalculateElevations("PB");
        }

        public void menuItemCalculateElevationsLevelTop_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateElevationsLevelTop_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateElevationsLevelTop_ClickTask(object sender, EventArgs e)
        {
            // "LT" is passed for the Level Top menu item.
            RecalculateElevations("LT");
        }

        public void menuItemCalculateElevationsLevelBottom_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateElevationsLevelBottom_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateElevationsLevelBottom_ClickTask(object sender, EventArgs e)
        {
            // "LB" is passed for the Level Bottom menu item.
            RecalculateElevations("LB");
        }

        public void menuItemCalculateElevationsSharedTop_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateElevationsSharedTop_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateElevationsSharedTop_ClickTask(object sender, EventArgs e)
        {
            // "T" is passed for the Shared Top menu item.
            RecalculateElevations("T");
        }

        public void menuItemCalculateElevationsSharedBottom_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateElevationsSharedBottom_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateElevationsSharedBottom_ClickTask(object sender, EventArgs e)
        {
            // "B" is passed for the Shared Bottom menu item.
            RecalculateElevations("B");
        }

        /// <summary>
        /// Writes elevations into a Length-type parameter of grid elements. The code selects the
        /// reference, and the result is refreshed in the grid. When the grid reader returns false,
        /// no transaction is opened and only the updater flag is toggled.
        /// </summary>
        public virtual void RecalculateElevations(string code)
        {
            ExecuteUpdater = false;

            string parameterName = null;
            List<Element> elements = null;
            DataGridView dataView = this.dataGridView;
            bool getFirstColumnElement = false;
            Category categoryOfSelectedElements = null;
            // The grid reader fills in the selected elements, their category, the chosen parameter
            // name, and whether the parameter must still be picked from the category. The
            // ParameterType.Length filter restricts it to length parameters.
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out getFirstColumnElement, ref categoryOfSelectedElements, ref parameterName, ref elements, ref dataView, DocumentHolder.CurrentProjectDocument, ParameterType.Length))
            {
                try
                {
                    StartTransaction(Localization.GetString("menuItemCalculateElevations"));

                    if (getFirstColumnElement)
                    {
                        // When no parameter column was chosen, a Length parameter of the selected
                        // category is looked up instead.
                        parameterName = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(DocumentHolder.CurrentProjectDocument, categoryOfSelectedElements, "", ParameterType.Length);
                    }

                    if (!string.IsNullOrWhiteSpace(parameterName))
                    {
                        // Zero or one selected element widens the target to every element of the
                        // category held by BidDataHolder. Two or more selected elements are
                        // processed as given.
                        if (elements.Count == 0)
                        {
                            elements = this.BidDataHolder.GetAllElementsAsElementsForCategory(categoryOfSelectedElements.Id.IntegerValue);
                        }

                        if (elements.Count == 1)
                        {
                            elements = this.BidDataHolder.GetAllElementsAsElementsForCategory(categoryOfSelectedElements.Id.IntegerValue);
                        }

                        if (elements.Count > 0)
                        {
                            CalculateElevations.CalculateElevationss(code, elements, parameterName, DocumentHolder.UiApp);

                            // EndTransaction(false) runs before the column is added and the rows
                            // are refreshed. Here every element in the list is refreshed, because
                            // the calculation does not report which elements changed.
                            EndTransaction(false);
                            bool parameterAdded = this.AddToSelectedAndAllParametersIfNotExist(parameterName, elements);
                            this.RefreshDataLIGHT(elements, new List<string>() { parameterName }, parameterAdded);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Also reached after an exception, which the empty catch above has swallowed.
                    EndTransaction(true);
                }
            }

            ExecuteUpdater = true;
        }

        public void menuItemCalculateCoordinatesSharedByStartPoint_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateCoordinatesSharedByStartPoint_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateCoordinatesSharedByStartPoint_ClickTask(object sender, EventArgs e)
        {
            // The coordinate handlers each pass one CurveCalculationtype value: Shared or Project,
            // crossed with Start, Middle or End point.
            CalculateCoordinates(FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedStartPoint);
        }

        public void menuItemCalculateCoordinatesSharedByMiddlePoint_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateCoordinatesSharedByMiddlePoint_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateCoordinatesSharedByMiddlePoint_ClickTask(object sender, EventArgs e)
        {
            CalculateCoordinates(FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedMiddlePoint);
        }

        public void menuItemCalculateCoordinatesSharedByEndPoint_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateCoordinatesSharedByEndPoint_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateCoordinatesSharedByEndPoint_ClickTask(object sender, EventArgs e)
        {
            CalculateCoordinates(FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.SharedEndPoint);
        }

        public void menuItemCalculateCoordinatesProjectByStartPoint_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateCoordinatesProjectByStartPoint_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateCoordinatesProjectByStartPoint_ClickTask(object sender, EventArgs e)
        {
            CalculateCoordinates(FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectStartPoint);
        }

        public void menuItemCalculateCoordinatesProjectByMiddlePoint_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateCoordinatesProjectByMiddlePoint_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateCoordinatesProjectByMiddlePoint_ClickTask(object sender, EventArgs e)
        {
            CalculateCoordinates(FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectMiddlePoint);
        }

        public void menuItemCalculateCoordinatesProjectByEndPoint_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemCalculateCoordinatesProjectByEndPoint_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemCalculateCoordinatesProjectByEndPoint_ClickTask(object sender, EventArgs e)
        {
            CalculateCoordinates(FenveRex.Extentions.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype.ProjectEndPoint);
        }

        /// <summary>
        /// Writes the computed coordinate text of each target element into a text parameter. Only
        /// elements whose parameter was actually set are refreshed. The grid reader is filtered by
        /// StorageType.String here, while RecalculateElevations uses ParameterType.Length.
        /// </summary>
        public void CalculateCoordinates(CalculateCoordinates.CurveCalculationtype pointType)
        {
            ExecuteUpdater = false;

            string parameterName = null;
            List<Element> elements = null;
            DataGridView dataView = this.dataGridView;
            bool getFirstColumnElement = false;
            Category categoryOfSelectedElements = null;
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out getFirstColumnElement, ref categoryOfSelectedElements, ref parameterName, ref elements, ref dataView, DocumentHolder.CurrentProjectDocument, StorageType.String))
            {
                try
                {
                    StartTransaction(Localization.GetString("menuItemCalculateCoordinates"));

                    if (getFirstColumnElement)
                    {
                        // Falls back to a Text-type parameter of the selected category when no
                        // column was chosen.
                        parameterName = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(DocumentHolder.CurrentProjectDocument, categoryOfSelectedElements, "", ParameterType.Text);
                    }

                    if (!string.IsNullOrWhiteSpace(parameterName))
                    {
                        // As for elevations, zero or one selected element means the whole category
                        // is processed.
                        if (elements.Count == 0)
                        {
                            elements = this.BidDataHolder.GetAllElementsAsElementsForCategory(categoryOfSelectedElements.Id.IntegerValue);
                        }

                        if (elements.Count == 1)
                        {
                            elements = this.BidDataHolder.GetAllElementsAsElementsForCategory(categoryOfSelectedElements.Id.IntegerValue);
                        }

                        if (elements.Count > 0)
                        {
                            CalculateCoordinates coordCalculation = new CalculateCoordinates(DocumentHolder.UiApp);

                            List<Element> processedElements = new List<Element>();
                            foreach (Element item in elements)
                            {
                                Parameter parameter = ParameterUtils.GetParameter(item, parameterName);
                                // Elements without the named parameter, or where it is not a Text
                                // parameter, are skipped silently.
                                if (parameter != null && parameter.Definition.ParameterType == ParameterType.Text)
                                {
                                    string newCoords = coordCalculation.CalculateCoordinatess(item, pointType);
                                    // An element counts as processed only when Parameter.Set
                                    // returns true, so parameters that could not be written are
                                    // not refreshed.
                                    if (parameter.Set(newCoords))
                                    {
                                        processedElements.Add(item);
                                    }
                                }
                            }

                            Dictionary<string, SharedParameters.Definition> parametersToCreate = new Dictionary<string, SharedParameters.Definition>();
                            SharedParameters.CreateSharedParametersNew(
                                DocumentHolder.CurrentProjectDocument,
                                FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.tools4RevitSharedFile,
                                "",
                                parametersToCreate);

                            // With nothing processed, the transaction is not ended early and the
                            // grid is not refreshed. Only the finally block then calls
                            // EndTransaction(true).
                            if (processedElements != null && processedElements.Count > 0)
                            {
                                EndTransaction(false);
                                bool parameterAdded = this.AddToSelectedAndAllParametersIfNotExist(parameterName, processedElements);
                                this.RefreshDataLIGHT(processedElements, new List<string>() { parameterName }, parameterAdded);
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    EndTransaction(true);
                }
            }

            ExecuteUpdater = true;
        }

        public void menuItemSetFramingLocationMarkStart_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemSetFramingLocationMarkStart_ClickTask(sender, e), ModelessDomainName);
        }
        public void menuItemSetFramingLocationMarkStart_ClickTask(object sender, EventArgs e)
        {
            // The three framing handlers differ only in the LocationMarkType they pass: start,
            // general or end.
            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.StartLocationMark);
        }

        public void menuItemSetFramingLocationMark_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemSetFramingLocationMark_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemSetFramingLocationMark_ClickTask(object sender, EventArgs e)
        {
            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.LocationMark);
        }

        public void menuItemSetFramingLocationMarkEnd_Click(object sender, EventArgs e)
        {
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemSetFramingLocationMarkEnd_ClickTask(sender, e), ModelessDomainName);
        }

        public void menuItemSetFramingLocationMarkEnd_ClickTask(object sender, EventArgs e)
        {
            SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType.EndLocationMark);
        }

        /// <summary>
        /// Writes framing location marks into a text parameter through StructuralFramingGrids, then
        /// refreshes the rows that method reports as processed.
        /// </summary>
        public void SetFramingLocationMarkClick(StructuralFramingGrids.LocationMarkType locationMarkType)
        {
            ExecuteUpdater = false;

            string parameterName = null;
            List<Element> elements = null;
            DataGridView dataView = this.dataGridView;
            bool getFirstColumnElement = false;
            Category categoryOfSelectedElements = null;
            if (CopyHostElementMarkCommand.CopyHostElementMarkGetDataFromDataGridREFACTORED(out getFirstColumnElement, ref categoryOfSelectedElements, ref parameterName, ref elements, ref dataView, DocumentHolder.CurrentProjectDocument, StorageType.String))
            {
                try
                {
                    StartTransaction(Localization.GetString("menuItemSetFramingLocationMark"));

                    if (getFirstColumnElement)
                    {
                        parameterName = FenveRex.Extentions.Common.Controls.SortMark.InstaceTextParametersGetter.GetParameter(DocumentHolder.CurrentProjectDocument, categoryOfSelectedElements, "", ParameterType.Text);
                    }

                    // The early return needs its own ExecuteUpdater reset, because the reset at
                    // the end of the method is skipped. The finally block still calls
                    // EndTransaction(true).
                    if (string.IsNullOrWhiteSpace(parameterName))
                    {
                        ExecuteUpdater = true;
                        return;
                    }

                    // Zero or one selected element widens the target to the whole category, as in
                    // the other workers.
                    if (elements.Count == 0)
                    {
                        elements = this.BidDataHolder.GetAllElementsAsElementsForCategory(categoryOfSelectedElements.Id.IntegerValue);
                    }

                    if (elements.Count == 1)
                    {
                        elements = this.BidDataHolder.GetAllElementsAsElementsForCategory(categoryOfSelectedElements.Id.IntegerValue);
                    }

                    if (elements != null && elements.Count > 0)
                    {
                        StructuralFramingGrids sfGrid = new StructuralFramingGrids(DocumentHolder.UiApp);

                        // The processed list comes back from SetLocationMarks, so only elements it
                        // marks as processed are refreshed.
                        List<Element> processedElements = sfGrid.SetLocationMarks(elements, parameterName, locationMarkType);

                        if (processedElements != null && processedElements.Count > 0)
                        {
                            EndTransaction(false);
                            bool parameterAdded = this.AddToSelectedAndAllParametersIfNotExist(parameterName, processedElements);
                            this.RefreshDataLIGHT(processedElements, new List<string>() { parameterName }, parameterAdded);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    EndTransaction(true);
                }
            }

            ExecuteUpdater = true;
        }

        public void menuItemReplaceCurtainWall_Click(object sender, EventArgs e)
        {
            // Uses the same executor as the other handlers, but the task method is named with the
            // _Click_Task suffix rather than _ClickTask.
            TaskExecutor.ExecuteTaskModalOrModless(() => menuItemReplaceCurtainWall_Click_Task(sender, e), ModelessDomainName);
        }
    }
}
