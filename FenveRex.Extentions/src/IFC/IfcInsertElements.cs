/*
 * Converts selected family instances of the pipe or duct category into native Revit pipes or
 * ducts. InsertMepCurves first asks whether the source elements should be deleted. It then
 * processes the current selection in one transaction with a progress bar, or, when nothing is
 * selected, loops over single picks with one transaction each. For each element, the private
 * InsertMepCurve overload reads placement data through IfcGeometry and dispatches to InsertPipe or
 * InsertDuct. These pick the first type whose family name is listed for the wanted shape, create
 * the curve between the two location points, and then ChangeParameters sets its size and reference
 * level.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.Common.StorageClasses;
using FenveRex.Extentions.Utilities;
using ML = FenveRex.Extentions.Resources.ML;

namespace FenveRex.Extentions.IFC
{
    public class IfcInsertElements
    {
        private UIApplication _uiApp;
        /// <summary>
        /// Captured once at construction, so every later call works on the document that was active
        /// when this object was built.
        /// </summary>
        private Document _document;
        public IfcInsertElements(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _document = uiApp.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Only pipe and duct curve categories create anything; any other category falls through
        /// the switch and returns false. Exceptions are logged and also give false, which callers
        /// treat as a reason to roll back.
        /// </summary>
        public bool InsertMepCurve(InsertElementData insertElementData)
        {
            try
            {
                bool elementInserted = false;
                BuiltInCategory category = insertElementData.Category;
                switch (category)
                {
                    case BuiltInCategory.OST_PipeCurves:
                        elementInserted = InsertPipe(insertElementData);
                        break;
                    case BuiltInCategory.OST_DuctCurves:
                        elementInserted = InsertDuct(insertElementData);
                        break;
                }
                return elementInserted;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(InsertMepCurve)}(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Needs an open transaction because NewPipe modifies the document; InsertMepCurves starts
        /// one before calling in. A missing matching type or a null creation result shows an error
        /// box and returns false.
        /// </summary>
        private bool InsertPipe(InsertElementData insertElementData)
        {
            try
            {
                PipeType pipeType = GetPipeType(insertElementData.Shape);
                if (pipeType == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.ML.GetString(ML.Ifc.message001), System.Windows.Forms.MessageBoxIcon.Error, true);
                    return false;
                }
                Pipe newPipe = _document.Create.NewPipe(insertElementData.LocationPoints.Point0, insertElementData.LocationPoints.Point1, pipeType);
                if (newPipe == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.ML.GetString(ML.Ifc.message002), System.Windows.Forms.MessageBoxIcon.Error, true);
                    return false;
                }
                // ChangeParameters takes a ref MEPCurve, and a ref argument must be a variable of
                // exactly that type, so the pipe is copied into a base-typed local first.
                MEPCurve newMEPCurve = newPipe;
                ChangeParameters(ref newMEPCurve, insertElementData);
                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(InsertPipe)}(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the first pipe type, in collector order, whose family name maps to the requested
        /// shape, or null if none does. GetMEPCurveTypeShape checks the duct lists before the pipe
        /// list, so a pipe family named in a duct list takes that duct shape.
        /// </summary>
        private PipeType GetPipeType(Shape shape)
        {
            try
            {
                List<Element> pipetypes = CollectorUtils.GetElementTypesOfClass(_document, typeof(PipeType));
                PipeType resultType = null;
                foreach (Element e in pipetypes)
                {
                    PipeType pt = e as PipeType;
                    if (pt != null)
                    {
                        Shape shapeType = GetMEPCurveTypeShape(pt);
                        if (shapeType == shape)
                        {
                            resultType = pt;
                            break;
                        }
                    }
                }
                return resultType;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(GetPipeType)}(Shape shape)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Mirrors InsertPipe for ducts, with its own messages for a missing type and a failed
        /// creation.
        /// </summary>
        private bool InsertDuct(InsertElementData insertElementData)
        {
            try
            {
                DuctType ductType = GetDuctType(insertElementData.Shape);
                if (ductType == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.ML.GetString(ML.Ifc.message003), System.Windows.Forms.MessageBoxIcon.Error, true);
                    return false;
                }
                Duct newDuct = _document.Create.NewDuct(insertElementData.LocationPoints.Point0, insertElementData.LocationPoints.Point1, ductType);
                if (newDuct == null)
                {
                    MessageBoxUtilities.ShowMessage1(ML.ML.GetString(ML.Ifc.message004), System.Windows.Forms.MessageBoxIcon.Error, true);
                    return false;
                }
                // Upcast into a base-typed local so it can be passed by ref to ChangeParameters.
                MEPCurve newMEPCurve = newDuct;
                ChangeParameters(ref newMEPCurve, insertElementData);
                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(InsertDuct)}(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Applies the requested size and then the reference level to a newly created curve.
        /// Callers here use the default refresh of false, so the optional regenerations are
        /// skipped. Errors are logged and not rethrown, so the curve stays in the document even if
        /// sizing or level assignment fails partway.
        /// </summary>
        private void ChangeParameters(ref MEPCurve mepCurve, InsertElementData insertElementData, bool refresh = false)
        {
            try
            {
                if (refresh)
                {
                    DocumentRefreshUtils.RegenerateWithRefreshActiveView(_document);
                }
                // Rectangular puts Dimention1 into width and Dimention0 into height. Round writes
                // Dimention0 to both built-in diameter parameters, so one branch serves ducts and
                // pipes. Oval and Undefined leave the type's default size.
                switch (insertElementData.Shape)
                {
                    case Shape.Rectangular:
                        ParameterUtils.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_WIDTH_PARAM, insertElementData.Dimention1);
                        ParameterUtils.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, insertElementData.Dimention0);
                        break;
                    case Shape.Round:
                        ParameterUtils.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, insertElementData.Dimention0);
                        ParameterUtils.SetParameterValue(mepCurve, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, insertElementData.Dimention0);
                        break;
                }
                if (refresh)
                {
                    DocumentRefreshUtils.RegenerateWithRefreshActiveView(_document);
                }
                // The level is chosen from the Z of the curve's start point. For example, a start
                // at Z 3.0 picks whatever level GetLevelByElevation returns for that elevation.
                Curve curve = LocationUtils.GetLocationCurveCurve(mepCurve);
                XYZ point1 = CurveUtils.GetEndPoint(curve, 0);
                Level newLevel = LevelUtils.GetLevelByElevation(point1.Z, true, _document, true);
                // Levels are compared by name, so the reference level is reassigned only when the
                // found level's name differs.
                if (newLevel.Name != mepCurve.ReferenceLevel.Name)
                {
                    mepCurve.ReferenceLevel = newLevel;
                }
                if (refresh)
                {
                    DocumentRefreshUtils.RegenerateWithRefreshActiveView(_document);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(ChangeParameters)}(ref MEPCurve duct, InsertElementData insertElementData)  ", ex);
            }
        }

        /// <summary>
        /// Same first-match search as GetPipeType, over duct types. It returns null when no duct
        /// family name maps to the shape.
        /// </summary>
        private DuctType GetDuctType(Shape shape)
        {
            try
            {
                List<Element> ductTypes = CollectorUtils.GetElementTypesOfClass(_document, typeof(DuctType));
                DuctType resultType = null;
                foreach (Element e in ductTypes)
                {
                    DuctType ductType = e as DuctType;
                    if (ductType != null)
                    {
                        Shape shapeType = GetMEPCurveTypeShape(ductType);
                        if (shapeType == shape)
                        {
                            resultType = ductType;
                            break;
                        }
                    }
                }
                return resultType;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(GetDuctType)}(Shape shape)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Maps a type to a shape by its family name, checked against name lists parsed from the
        /// IfcShapeNames resources. The lists are tried in order: rectangular duct, round duct,
        /// oval duct, then pipe types. The first exact, case-sensitive match wins. Pipe family
        /// names map to Round, and a name found in no list gives Undefined.
        /// </summary>
        private Shape GetMEPCurveTypeShape(MEPCurveType type)
        {
            try
            {
                Shape shape = Shape.Undefined;
                string csfamilyName = ParameterUtils.GetParameterValueString(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                string[] names =  NordeMex.Utilities.StringUtils.GetParsedStringData(IfcShapeNames.RectangularDuct);
                foreach (string name in names)
                {
                    if (name == csfamilyName)
                    {
                        shape = Shape.Rectangular;
                        return shape;
                    }
                }
                names = NordeMex.Utilities.StringUtils.GetParsedStringData(IfcShapeNames.RoundDuct);
                foreach (string name in names)
                {
                    if (name == csfamilyName)
                    {
                        shape = Shape.Round;
                        return shape;
                    }
                }
                names = NordeMex.Utilities.StringUtils.GetParsedStringData(IfcShapeNames.OvalDuct);
                foreach (string name in names)
                {
                    if (name == csfamilyName)
                    {
                        shape = Shape.Oval;
                        return shape;
                    }
                }
                // Pipe families have no rectangular or oval case here; a match simply means round.
                names = NordeMex.Utilities.StringUtils.GetParsedStringData(IfcShapeNames.PipeTypes);
                foreach (string name in names)
                {
                    if (name == csfamilyName)
                    {
                        shape = Shape.Round;
                        break;
                    }
                }
                return shape;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(GetMEPCurveTypeShape)}(MEPCurveType type)  ", ex);
            }
            return Shape.Undefined;
        }

        /// <summary>
        /// Yes on the dialog deletes each source element after its curve is created, No keeps it,
        /// and Cancel ends the command with Result.Cancelled.
        /// </summary>
        public Result InsertMepCurves(BuiltInCategory category, string transactionName)
        {
            try
            {
                bool deleteSelectedElements = false;
                System.Windows.Forms.DialogResult result = MessageBoxUtilities.ShowTextYesNoCancel( ML.ML.GetString(ML.Ifc.messageDeleteElements));
                if (result == System.Windows.Forms.DialogResult.Cancel) return Result.Cancelled;
                if (result == System.Windows.Forms.DialogResult.Yes) deleteSelectedElements = true;
                // Only preselected elements of the given category that are FamilyInstance objects
                // count; an empty result switches to interactive picking.
                List<Element> selectedElements = SelectionUtils.GetElementsSelected(_uiApp, category, typeof(FamilyInstance));
                if (selectedElements.Count == 0)
                {
                    // Selección simple
                    while (true)
                    {
                        // Each pick gets its own transaction, so every converted element is
                        // committed on its own. The loop ends only when the pick is cancelled
                        // (Succeeded), an insertion fails, or a commit ends rolled back (both
                        // Cancelled).
                        Transaction tr = InitTransaction(transactionName);
                        try
                        {
                            IfcFilter filter = new IfcFilter(new BuiltInCategory[] { category }, false);
                            string prompt = Localization.GetString("globalCaptionSelectElement");
                            Element selected = SelectionUtils.PromptUserToSelectInModel(_uiApp.ActiveUIDocument, ObjectType.Element, filter, prompt, true);
                            if (selected == null)
                            {
                                tr.RollBack();
                                return Result.Succeeded;
                            }
                            FamilyInstance fi = selected as FamilyInstance;
                            // A non-instance pick rolls back its empty transaction and restarts
                            // the loop.
                            if (fi == null) { tr.RollBack(); continue; }
                            if (!InsertMepCurve(deleteSelectedElements, selected, category))
                            {
                                tr.RollBack();
                                return Result.Cancelled;
                            }
                            tr.Commit();
                            if (!CheckTransaction(ref tr)) return Result.Cancelled;
                        }
                        catch
                        {
                            // An exception during one pick rolls back that pick's transaction, and
                            // the loop then asks for the next element.
                            tr.RollBack();
                        }
                    }
                }

                // Batch mode for a non-empty preselection.
                ProgressUtilities.Show(Localization.GetString("globalCaptionProceedingData"));
                int count = selectedElements.Count;
                int i = 0;
                Progress.ProgressInit(count);
                Progress.ShowCancelButton();
                // A single transaction covers the whole selection, so one failed insertion or a
                // user cancel discards every curve created so far.
                Transaction trans = InitTransaction(transactionName);
                try
                {
                    int proceeded = 0;
                    foreach (Element e in selectedElements)
                    {
                        try
                        {
                            i++;
                            Progress.ProgressNext();
                            Progress.SetComment(i.ToString() + "  /  " + count.ToString());
                            // Elements for which IfcGeometry already reports a MEP curve of this
                            // category are skipped and not counted.
                            if (IfcGeometry.ContainsMepCurve(e as FamilyInstance, category)) continue;
                            // A false result here rolls back everything and returns Cancelled,
                            // unlike an exception, which the empty catch below swallows so the
                            // loop moves on to the next element.
                            bool inserted = InsertMepCurve(deleteSelectedElements, e, category);
                            if (!inserted)
                            {
                                trans.RollBack();
                                return Result.Cancelled;
                            }
                            proceeded++;
                            if (Progress.WasTerminatedByUser)
                            {
                                trans.RollBack();
                                return Result.Cancelled;
                            }
                        }
                        catch
                        {
                        }
                    }
                    Progress.ProgressMargue();
                    trans.Commit();
                    // The failures preprocessor can cause the commit to end rolled back;
                    // CheckTransaction then explains likely unit problems, and the count message
                    // is not shown.
                    if (!CheckTransaction(ref trans)) return Result.Cancelled;
                    string label = Utilities.Utilities.GetLabelFor(_document, category);
                    // Reports only elements actually converted. For example, 10 selected with 3
                    // already containing a curve gives a count of 7.
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageElementsOfCategoryProceeded", proceeded.ToString(), label), System.Windows.Forms.MessageBoxIcon.Information, true);
                    return Result.Succeeded;
                }
                catch
                {
                    // The rollback is itself guarded because the transaction may already be
                    // finished or never started.
                    try
                    {
                        trans.RollBack();
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(InsertMepCurves)}(BuiltInCategory category)  ", ex, this);
            }
            return Result.Cancelled;
        }

        /// <summary>
        /// Starts a transaction that routes failures through IfcInsertElementsFailuresPreprocessor
        /// and clears them after rollback. It returns null, after logging, if creation or start
        /// throws.
        /// </summary>
        private Transaction InitTransaction(string transactionName)
        {
            try
            {
                Transaction tr = new Transaction(_document, transactionName);
                FailureHandlingOptions failureOptions = tr.GetFailureHandlingOptions();
                failureOptions.SetFailuresPreprocessor(new IfcInsertElementsFailuresPreprocessor());
                failureOptions.SetClearAfterRollback(true);
                tr.SetFailureHandlingOptions(failureOptions);
                tr.Start();
                return tr;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the transaction did not end rolled back; every rolled-back case
        /// returns false. On rollback it reads the project's pipe and duct size format options. If
        /// either cannot be read, a wrong-size message is shown. Otherwise, any mismatch with the
        /// expected display units is collected and shown under a common header.
        /// </summary>
        private bool CheckTransaction(ref Transaction tr)
        {
            try
            {
                if (tr.GetStatus() == TransactionStatus.RolledBack)
                {
                    Units units = _document.GetUnits();
                    FormatOptions pipeSizeFormat = null;
                    FormatOptions ductSizeFormat = null;
                    try
                    {
                        pipeSizeFormat = units.GetFormatOptions(UnitType.UT_PipeSize);
                        ductSizeFormat = units.GetFormatOptions(UnitType.UT_HVAC_DuctSize);
                    }
                    catch { }
                    if (pipeSizeFormat == null || ductSizeFormat == null)
                    {
                        MessageBoxUtilities.ShowMessage1(ML.ML.GetString(ML.Ifc.messageWrongSize), System.Windows.Forms.MessageBoxIcon.Error, true);
                        return false;
                    }
                    string message = string.Empty;
                    switch (_document.DisplayUnitSystem)
                    {
                        // Metric projects expect millimetres for both pipe and duct sizes.
                        case DisplayUnit.METRIC:
                            if (pipeSizeFormat.DisplayUnits != DisplayUnitType.DUT_MILLIMETERS)
                            {
                                message += ML.ML.GetString(ML.Ifc.message005);
                            }
                            if (ductSizeFormat.DisplayUnits != DisplayUnitType.DUT_MILLIMETERS)
                            {
                                message += ML.ML.GetString(ML.Ifc.message006);
                            }
                            break;
                        // Imperial projects accept fractional or decimal inches for pipe sizes,
                        // and millimetres or decimal inches for duct sizes.
                        case DisplayUnit.IMPERIAL:
                            if (pipeSizeFormat.DisplayUnits != DisplayUnitType.DUT_FRACTIONAL_INCHES && pipeSizeFormat.DisplayUnits != DisplayUnitType.DUT_DECIMAL_INCHES)
                            {
                                message += ML.ML.GetString(ML.Ifc.message007);
                            }
                            if (ductSizeFormat.DisplayUnits != DisplayUnitType.DUT_MILLIMETERS && ductSizeFormat.DisplayUnits != DisplayUnitType.DUT_DECIMAL_INCHES)
                            {
                                message += ML.ML.GetString(ML.Ifc.message008);
                            }
                            break;
                    }
                    if (!string.IsNullOrEmpty(message))
                    {
                        message = ML.ML.GetString(ML.Ifc.message009) + message;
                        MessageBoxUtilities.ShowMessage1(message, System.Windows.Forms.MessageBoxIcon.Error, true);
                        return false;
                    }
                    // A rollback with acceptable units still returns false, silently, so the
                    // caller returns Cancelled without a message.
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns false when IfcGeometry yields no data or no location points, and callers treat
        /// that the same as a failed creation. The source element is deleted only after its curve
        /// was created and only when the user chose deletion.
        /// </summary>
        private bool InsertMepCurve(bool deleteSelectedElements, Element el, BuiltInCategory category)
        {
            try
            {
                bool inserted = false;
                InsertElementData insertElementData = IfcGeometry.GetInsertElementData(el, category, true);
                if (insertElementData != null && insertElementData.LocationPoints != null)
                {
                    inserted = InsertMepCurve(insertElementData);
                    if (inserted && deleteSelectedElements)
                    {
                        DocumentUtils.DeleteElement(el);
                    }
                }
                return inserted;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine($" {nameof(InsertMepCurve)}(bool deleteSelectedElements, Element el, BuiltInCategory category)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Edits the stored rule parameter set, or a default built for this document when none
        /// exists yet. The edited set is kept only when the form closes with OK, and the method
        /// returns Result.Cancelled either way.
        /// </summary>
        public Result Configure(string transactionName)
        {
            RuleParameterSet ruleParameterSet = ConstantsIfc.ParameterSet;
            if (ruleParameterSet == null) ruleParameterSet = ConstantsIfc.InitDefault(_document);
            FormRuleParameters form = new FormRuleParameters(ruleParameterSet, transactionName, false, _document);
            form.ShowDialog();
            if (form.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                ConstantsIfc.ParameterSet = form.ParameterSet;
            }
            return Result.Cancelled;
        }
    }
}
