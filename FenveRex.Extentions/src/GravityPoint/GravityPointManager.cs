/*
 * Computes mass-weighted centres of gravity for Revit elements, places a marker family instance at
 * each centre, and writes weight and mass back into parameters. A caller loads the marker symbol,
 * gathers a selection, can record linked-document transforms, then asks for one combined point or
 * one point per element or parent. Selected elements are expanded into members, each solid gets a
 * mass from its face material's density, and centroids are averaged by mass. A member-to-parent
 * map and a visited-parent list persist on the instance, and unweighable elements are shown in a
 * grid form opened from the Idling event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using static NordeMex.ElementUtils.SelectionFilter;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Geometry;
using NordeMex.MepUtils;
using Tallenex.Mui;
using NordeMex.Utilities;
using NordeMex.DebugUtilities;
using System.Drawing;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using DataTable = System.Data.DataTable;
using FenveRex.UnitUtilities;

namespace FenveRex.Extentions.GravityPoint
{
    /// <summary>
    /// Holds the state of one gravity-point run. The parent map and the visited-parent list are
    /// instance fields that are not cleared between calls, so one instance is meant to process one
    /// selection; the static helpers create fresh instances for that reason.
    /// </summary>
    public class GravityPointManager
    {
        /// <summary>
        /// Category ids as integers, checked only against the pre-existing selection in
        /// FillSelectedElementsCollection. When null or empty, every element that has a category is
        /// accepted.
        /// </summary>
        public List<int> AllowedCategories;
        /// <summary>
        /// Used only when the user has to be prompted, to build a category filter for picking. When
        /// null or empty, no filter object is built and null is passed to the prompt.
        /// </summary>
        public BuiltInCategory[] AllowedSelectionCategories;

        /// <summary>
        /// Folder combined with the metric or imperial family file name when the marker family is
        /// loaded.
        /// </summary>
        private string _libraryLocation;
        private string _menuItemName;
        /// <summary>
        /// True gives one combined point for everything selected; false gives one point per plain
        /// element or per parent (curtain wall, assembly, group, nested family, truss).
        /// </summary>
        private bool _onlyOnePoint;
        /// <summary>
        /// Working list of elements to process. It is filled from the current selection or a
        /// prompt, and it can also be set directly through SelectedElements.
        /// </summary>
        private List<Element> _selectedElements;

        /// <summary>
        /// Null until FillAllDocumentsInformation runs. While it is null, TransformPointIfNeeded
        /// returns centroids unchanged, so links are not accounted for.
        /// </summary>
        private List<DocumentInfo> _allDocumentInformationData;

        /// <summary>
        /// Symbol every marker instance is created from. It stays null until
        /// CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint succeeds, so that check has
        /// to come before any insertion.
        /// </summary>
        private FamilySymbol _gravityPointSymbol;

        /// <summary>
        /// Origin subtracted from every centroid before weighting. Because it is zero, the averaged
        /// coordinates are the absolute centre in the model's coordinates.
        /// </summary>
        private XYZ _originLocation = new XYZ(0, 0, 0);
        /// <summary>
        /// Key is a member's integer id and value is the id of its top-level parent; a plain
        /// element maps to itself. Used to fill the parent column of problem rows and to count
        /// expected points.
        /// </summary>
        private Dictionary<int, ElementId> _elementIdParentIdDictionary = new Dictionary<int, ElementId>();

        /// <summary>
        /// Parents whose members have already been returned once. Nothing in the class clears it,
        /// so a second pass on the same instance gets null for parents it has already visited.
        /// </summary>
        private List<ElementId> _parentsId = new List<ElementId>();

        /// <summary>
        /// Markers created by the last InsertGravityPointsByMass call. They are reselected after
        /// the user confirms, and again when the problem form closes.
        /// </summary>
        private List<Element> _insertedGravityPoints;

        /// <summary>
        /// True from ShowForm until the first idle tick opens the form. False after that, which
        /// lets the Idling handler tell a form that was never shown from one that has been closed.
        /// </summary>
        private bool CanShowForm;

        /// <summary>
        /// Reason a solid or element could not contribute mass. None means no problem. Each other
        /// value maps to a localized message in the problem table, and any of them blocks the
        /// combined point it belongs to.
        /// </summary>
        public enum GravityPointMissinCommponent
        {
            None,
            Material,
            UnitWeight,
            UnitWeightIsZero,
            NoSolids
        }

        #region Properties
        /// <summary>
        /// Exposes the working list so static helpers can seed a manager without a selection or a
        /// prompt.
        /// </summary>
        public List<Element> SelectedElements
        {
            get { return _selectedElements; }
            set { _selectedElements = value; }
        }
        #endregion Properties

        /// <summary>
        /// Leaves revitApp and the library location unset, so only members that touch neither the
        /// application nor the family library can be used on such an instance.
        /// </summary>
        public GravityPointManager()
        {
        }

        /// <summary>
        /// Application used for the active document, selection, element creation and Idling
        /// subscription.
        /// </summary>
        private UIApplication revitApp;
        /// <summary>
        /// Problem form currently pending or open. The Idling handler clears it to null once the
        /// form has closed.
        /// </summary>
        private FormShowData _formProblematicElements;
        
        /// <summary>
        /// Stores settings only; nothing is loaded or computed here. libraryLocation must be the
        /// folder that holds the marker family files.
        /// </summary>
        public GravityPointManager(UIApplication uiApp, string menuItemName, bool onlyOnePoint, string libraryLocation)
        {
            this.revitApp = uiApp;
            this._menuItemName = menuItemName;
            this._onlyOnePoint = onlyOnePoint;
            this._libraryLocation = libraryLocation;
        }

        #region Code
        /// <summary>
        /// Loads the gravity-centre family that matches the document's unit system and keeps its
        /// "std" symbol for creating markers. Returns false if the symbol is missing, or if loading
        /// throws; in that case the error is shown to the user.
        /// </summary>
        public bool CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint()
        {
            try
            {
                // Metric family by default. The imperial file is chosen only when the document's
                // display unit system is imperial, so the marker matches the project units.
                string familyName = "M_Gravity_Center.rfa";
                if (this.revitApp.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.IMPERIAL)
                {
                    familyName = "I_Gravity_Center.rfa";
                }
                // Full path is the library folder plus the chosen file name. A wrong folder
                // surfaces here as a null symbol or an exception.
                string filePath = System.IO.Path.Combine(_libraryLocation, familyName);
                LoadFamilyResult loadFamilyResult = LoadFamilyResult.AlreadyExists;
                // Looks up the symbol named "std" inside the loaded family; a null result makes
                // the method return false.
                this._gravityPointSymbol = FamilyLoaderUtilities.LoadFamilySymbol(this.revitApp, filePath, "std", true, ref loadFamilyResult, ConfigAppDomain.GetComponentDisplayName());
                if (this._gravityPointSymbol != null)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any load failure is shown to the user as an error box titled with the component
                // name, and the method falls through to return false.
                System.Windows.Forms.MessageBox.Show(e.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// The current selection is used first, filtered to the allowed categories. The user is
        /// prompted only if nothing usable was selected. Returns true when at least one element is
        /// available.
        /// </summary>
        public bool RetrieveOrPromptToGetSelectedElements()
        {
            // Reset before filling, so calling the method twice does not accumulate elements from
            // an earlier run.
            this._selectedElements = new List<Element>();
            FillSelectedElementsCollection();

            // Falls back to an interactive prompt only when nothing usable came from the current
            // selection; elements already selected but filtered out by category also lead here.
            if (this._selectedElements == null || (this._selectedElements != null && this._selectedElements.Count == 0))
            {
                // The prompt replaces the list with its own result, so a null or empty result
                // makes the method return false.
                PromptUserToSelectElementsInProject();
            }
            if (this._selectedElements != null && this._selectedElements.Count > 0)
            {
                return true;
            }
            return false;
        }

        private void PromptUserToSelectElementsInProject()
        {
            ISelectionFilter allowedElementsFilter = null;
            // Builds the category filter only when categories were configured; the false argument
            // is passed to the filter constructor as it stands.
            if (this.AllowedSelectionCategories != null && this.AllowedSelectionCategories.Count() > 0)
            {
                allowedElementsFilter = new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(this.AllowedSelectionCategories, false);
            }
            // Prompts for model elements with a localized message; the returned list becomes the
            // working selection.
            this._selectedElements = SelectionUtils.PromptUserToSelectInModelMultiEscape(this.revitApp.ActiveUIDocument, ObjectType.Element, allowedElementsFilter, Tallenex.Mui.Localization.GetString("messagePleaseSelectElements"));
        }
        
        private void FillSelectedElementsCollection()
        {
            // Skips everything when the current selection is missing or empty, leaving
            // _selectedElements empty so the caller prompts instead.
            if (this.revitApp.ActiveUIDocument.Selection != null && this.revitApp.ActiveUIDocument.Selection.Elements != null && this.revitApp.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                // The outer try guards enumeration of the selection itself; the inner try guards
                // each element, so one bad element does not stop the rest.
                try
                {
                    foreach (Element e in this.revitApp.ActiveUIDocument.Selection.Elements)
                    {
                        try
                        {
                            // Elements without a category, or with an invalid category id, are
                            // dropped here before the category check.
                            if (e != null && e.Id != null && e.Category != null && e.Category.Id != ElementId.InvalidElementId)
                            {
                                if (this.AllowedCategories != null && this.AllowedCategories.Count > 0)
                                {
                                    // Compares integer category ids; an element whose category is
                                    // not listed is skipped.
                                    if (!this.AllowedCategories.Contains(e.Category.Id.IntegerValue))
                                    {
                                        continue;
                                    }
                                }
                                this._selectedElements.Add(e);
                            }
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
        }

        /// <summary>
        /// Returns null whenever any element is missing data, even if points were computed for the
        /// others. Callers get either a complete result or nothing.
        /// </summary>
        public List<ElementsPointDouble> GetGravityPoints()
        {
            // Both modes write their problems into the same list, which is checked once the
            // computation is done.
            List<ElementsPointDouble> calculatedGravityPoints = new List<ElementsPointDouble>();
            List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial = new List<Tuple<ElementId, Element, GravityPointMissinCommponent>>();
            // Unlike InsertGravityPointsByMass, this path creates nothing, shows no message and
            // leaves the Revit selection as it is.
            if (this._onlyOnePoint)
            {
                calculatedGravityPoints = ComputeOneGravityPointForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial);
            }
            else
            {
                calculatedGravityPoints = ComputeGravityPointsForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial);
            }
            if (elementsWhichDoNotHaveUnitWeightOrMaterial != null && elementsWhichDoNotHaveUnitWeightOrMaterial.Count > 0)
            {
                // Discards every computed point when any problem was recorded, so partial results
                // never reach the caller.
                calculatedGravityPoints = null;
            }
            return calculatedGravityPoints;
        }

        public Result InsertGravityPointsByMass()
        {
            // Remains Cancelled when no point was computed, or when the user cancels the summary
            // message.
            Result result = Result.Cancelled;

            List<ElementsPointDouble> calculatedGravityPoints = new List<ElementsPointDouble>();
            List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial = new List<Tuple<ElementId, Element, GravityPointMissinCommponent>>();

            // Number of points expected, shown against the number actually placed in the summary
            // message. For multi-point mode it is the number of distinct parents recorded during
            // computation.
            int gravityPointCount = 1;
            // Single-point mode always expects one point, whatever the number of elements.
            if (this._onlyOnePoint)
            {
                calculatedGravityPoints = ComputeOneGravityPointForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial);
            }
            else
            {
                calculatedGravityPoints = ComputeGravityPointsForAll(ref elementsWhichDoNotHaveUnitWeightOrMaterial);
                // Expected points equal the distinct parent ids. Example: two plain walls plus an
                // assembly with five members give values wall1, wall2 and the assembly id five
                // times, so the count is 3.
                if (_elementIdParentIdDictionary != null && _elementIdParentIdDictionary.Count > 0)
                {
                    gravityPointCount = this._elementIdParentIdDictionary.Values.Distinct().Count();
                }
                else
                {
                    // Without a parent map, the count falls back to the points actually computed,
                    // or to 0 when nothing was computed.
                    if (calculatedGravityPoints != null)
                    {
                        gravityPointCount = calculatedGravityPoints.Count;
                    }
                    else
                    {
                        gravityPointCount = 0;
                    }
                }
            }
            
            // Clears the selection, which is the same collection that seeded _selectedElements,
            // before any instance is created.
            this.revitApp.ActiveUIDocument.Selection.Elements.Clear();

            // A non-null result is never empty, because both compute methods return null instead
            // of an empty list.
            if (calculatedGravityPoints != null && calculatedGravityPoints.Count > 0)
            {
                // A new list per call, so only markers from this run get reselected.
                this._insertedGravityPoints = new List<Element>();
                int activatedCount = 0;
                foreach (ElementsPointDouble elementsPointDouble in calculatedGravityPoints)
                {
                    try
                    {
                        // Only the point is used for placement; the elements and mass in the entry
                        // are used below for the parameter write.
                        XYZ gravityPoint = elementsPointDouble.Point;
                        // Each marker is created on its own. A failure is skipped so that the
                        // remaining points still get placed, and only successes are counted in
                        // activatedCount.
                        FamilyInstance newGravityPointElement = this.revitApp.ActiveUIDocument.Document.Create.NewFamilyInstance(gravityPoint, this._gravityPointSymbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        if (newGravityPointElement != null)
                        {
                            // Weight and mass are written only when the point belongs to exactly
                            // one element. In single-point mode the point covers all elements, so
                            // no parameter is written unless just one element was collected.
                            if (elementsPointDouble.Elements != null && elementsPointDouble.Elements.Count == 1)
                            {
                                // The single element is the parent element in multi-point mode, so
                                // for a curtain wall, assembly, group, nested family or truss the
                                // mass is written to the parent and not to its members.
                                if (elementsPointDouble.Elements[0] != null)
                                {
                                    // Passes the weight from the entry and its mass value in
                                    // kilograms.
                                    SetWeightParameter(elementsPointDouble.Elements[0], elementsPointDouble.GetWeight(), elementsPointDouble.Value);
                                }
                            }
                            this._insertedGravityPoints.Add(newGravityPointElement);

                            activatedCount++;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // The message shows placed markers against expected points. For example, 3 of 4
                // means one point failed to compute or one marker failed to be created.
                if (System.Windows.Forms.MessageBox.Show(String.Format(Tallenex.Mui.Localization.GetString("messageInsertedGravityPoints"), activatedCount, gravityPointCount), Tallenex.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    if (this._insertedGravityPoints != null && this._insertedGravityPoints.Count > 0)
                    {
                        // Selects the new markers only after the user confirms with OK.
                        SelectionUtils.SelectElementsInDocument(this.revitApp.ActiveUIDocument, this._insertedGravityPoints, true);
                    }
                    // The run counts as successful only on OK, even when fewer markers were placed
                    // than expected.
                    result = Result.Succeeded;
                }
                else
                {
                    result = Result.Cancelled;
                }
            }
            // The problem list is offered when nothing was computed, or when the user confirmed
            // the inserted points. After a cancel it is not shown.
            if (calculatedGravityPoints == null || (calculatedGravityPoints != null && result != Result.Cancelled))
            {
                // In multi-point mode, points for some elements can be placed while others are
                // listed as problems in the same run.
                if (elementsWhichDoNotHaveUnitWeightOrMaterial != null && elementsWhichDoNotHaveUnitWeightOrMaterial.Count > 0)
                {
                    // The grid is shown only when the user answers Yes to the localized question.
                    if (System.Windows.Forms.MessageBox.Show(Tallenex.Mui.Localization.GetString("messageProblematicElementsFound"), Tallenex.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        ShowFormWithProblematicElements(elementsWhichDoNotHaveUnitWeightOrMaterial);
                    }
                }
            }
            // Nothing computed and no problems recorded: typically an empty expansion or parents
            // already visited on this instance, so a plain information message is shown instead of
            // the grid.
            if (calculatedGravityPoints == null)
            {
                if (elementsWhichDoNotHaveUnitWeightOrMaterial == null || (elementsWhichDoNotHaveUnitWeightOrMaterial != null && elementsWhichDoNotHaveUnitWeightOrMaterial.Count == 0))
                {
                    System.Windows.Forms.MessageBox.Show(Tallenex.Mui.Localization.GetString("messageNoGravityPoint"), Tallenex.Mui.Localization.GetString("menuItemInsertGravityPoint"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            return result;
        }

        /// <summary>
        /// Places one marker at the point, without writing parameters, and returns null on failure.
        /// The symbol has to be loaded first.
        /// </summary>
        public FamilyInstance InsertGravityPointFromPointAndDouble(ElementsPointDouble calculatedGravityPoint)
        {
            FamilyInstance gravityPoint = null;
            // Both try levels swallow errors, so the caller sees only a null result and no
            // message.
            try
            {
                try
                {
                    XYZ calculatedPoint = calculatedGravityPoint.Point;
                    // Creates a non-structural instance of the loaded symbol at the computed point
                    // in the active document.
                    gravityPoint = this.revitApp.ActiveUIDocument.Document.Create.NewFamilyInstance(calculatedPoint, this._gravityPointSymbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                }
                catch
                {
                }
            }
            catch
            {
            }
            return gravityPoint;
        }

        /// <summary>
        /// Writes the values into the first writable Weight parameter and the first writable Mass
        /// parameter. The loop stops only once both have been set, and a failed write keeps
        /// searching. Mass is given in kilograms and converted to internal units.
        /// </summary>
        private void SetWeightParameter(Element element, double weight, double mass)
        {
            try
            {
                // Each flag keeps its last result. Once a parameter of one kind is set, a later
                // failed write on another parameter of that kind turns the flag back to false.
                bool weightSet = false, massSet = false;
                foreach (Parameter p in element.ParametersSet())
                {
                    if (p != null)
                    {
                        // Only Weight and Mass typed parameters are considered; every other
                        // parameter is passed over.
                        if (p.Definition.ParameterType == ParameterType.Weight || p.Definition.ParameterType == ParameterType.Mass)
                        {
                            if (!p.IsReadOnly)
                            {
                                if (p.Definition.ParameterType == ParameterType.Weight)
                                {
                                    // The weight is written as given; only the mass below goes
                                    // through a unit conversion.
                                    weightSet = ParameterUtils.SetParameterValue(p, weight);
                                }
                                else
                                {
                                    // Mass is converted from kilograms into internal units before
                                    // writing, so callers always pass kilograms.
                                    massSet = ParameterUtils.SetParameterValue(p, MyUnit.CovertToAPI(mass, DisplayUnitType.DUT_KILOGRAMS_MASS));
                                }
                                // Leaves early only when one of each kind has been written;
                                // otherwise every parameter of the element is visited.
                                if(weightSet && massSet)
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Named variant. A parameter is written only if it exists, has the expected type (Weight
        /// or Mass) and is writable. Anything else is skipped silently.
        /// </summary>
        private void SetWeightParameter(Element element, double weight, double mass, string parameterNameWeight, string parameterNameMass)
        {
            try
            {
                // Looks up the weight parameter by the given name through the element extension.
                Parameter parameter = element.GetParameter(parameterNameWeight);
                if (parameter != null)
                {
                    // The type check stops a same-named parameter of another kind from getting a
                    // weight value.
                    if(parameter.Definition.ParameterType == ParameterType.Weight)
                    {
                        if(!parameter.IsReadOnly)
                        {
                            ParameterUtils.SetParameterValue(parameter, weight);
                        }
                    }
                }
                // Same rules for the mass parameter, found by its own name.
                parameter = element.GetParameter(parameterNameMass);
                if (parameter != null)
                {
                    if (parameter.Definition.ParameterType == ParameterType.Mass)
                    {
                        if (!parameter.IsReadOnly)
                        {
                            // Kilograms are converted to internal units, the same as in the
                            // unnamed overload.
                            ParameterUtils.SetParameterValue(parameter, MyUnit.CovertToAPI(mass, DisplayUnitType.DUT_KILOGRAMS_MASS));
                        }
                    }
                }
            }
            catch
            {
            }
        }
        
        private void ShowFormWithProblematicElements(List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            // Columns are filled by index below, so their order is fixed: 0 name, 1 parent id, 2
            // element id, 3 reason text, 4 the element object. Column 4 is named "Element" because
            // row selection reads it by that name.
            DataTable dt = new DataTable();
            dt.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.ALL_MODEL_FAMILY_NAME), typeof(string));
            dt.Columns.Add(Tallenex.Mui.Localization.GetString("columnNameSuperComponentId"), typeof(int));
            dt.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.ID_PARAM), typeof(int));
            dt.Columns.Add(Tallenex.Mui.Localization.GetString("columnNameMissingComponent"), typeof(string));
            dt.Columns.Add("Element", typeof(Element));
            foreach (Tuple<ElementId, Element, GravityPointMissinCommponent> data in elementsWhichDoNotHaveUnitWeightOrMaterial)
            {
                try
                {
                    DataRow r = dt.NewRow();
                    // Uses the family and type name when there is one; otherwise it falls back to
                    // the category and the element name.
                    String familyAndTypeName = ElementInfoUtils.GetFamilyAndTypeName(data.Item2);
                    if (string.IsNullOrWhiteSpace(familyAndTypeName))
                    {
                        string categoryName = string.Empty;
                        if (data.Item2.Category != null && !string.IsNullOrWhiteSpace(data.Item2.Category.Name))
                        {
                            categoryName = data.Item2.Category.Name;
                        }
                        string typeName = string.Empty;
                        if (!string.IsNullOrWhiteSpace(data.Item2.Name))
                        {
                            typeName = data.Item2.Name;
                        }
                        // Both parts present gives, for example, "Walls" and "Generic" joined as
                        // "Walls:Generic"; with one part missing, just the other part is used.
                        if (!string.IsNullOrWhiteSpace(categoryName) && !string.IsNullOrWhiteSpace(typeName))
                        {
                            familyAndTypeName = categoryName + ":" + typeName;
                        }
                        else
                        {
                            familyAndTypeName = categoryName + typeName;
                        }
                    }
                    r[0] = familyAndTypeName;
                    r[2] = data.Item2.Id.IntegerValue;
                    // The parent id cell stays empty when the problem entry carries no parent.
                    if (data.Item1 != null)
                    {
                        r[1] = data.Item1.IntegerValue;
                    }
                    // Each reason is mapped to a localized message. None maps to nothing, so its
                    // reason cell stays empty.
                    if (data.Item3 == GravityPointMissinCommponent.Material)
                    {
                        r[3] = Tallenex.Mui.Localization.GetString("messageMaterialNotFound");
                    }
                    else if (data.Item3 == GravityPointMissinCommponent.UnitWeight)
                    {
                        r[3] = Tallenex.Mui.Localization.GetString("messageUnitWeightParameterNotFound");
                    }
                    else if (data.Item3 == GravityPointMissinCommponent.UnitWeightIsZero)
                    {
                        r[3] = Tallenex.Mui.Localization.GetString("messageUnitWeightParameterEqaulsZero");
                    }
                    else if (data.Item3 == GravityPointMissinCommponent.NoSolids)
                    {
                        r[3] = Tallenex.Mui.Localization.GetString("messageElementDoesNotContainSolids");
                    }
                    // Keeps the element itself in the hidden column so the form can select and
                    // show it later.
                    r[4] = data.Item2;
                    dt.Rows.Add(r);
                }
                catch
                {
                }
            }
            // The form is only prepared here; it opens on the next idle tick.
            this.ShowForm(dt);
        }

        /// <summary>
        /// Builds the same five-column table through the static builder and then hands it to the
        /// same form setup.
        /// </summary>
        private void ShowFormWithProblematicAssemblyElements(List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            DataTable dt = GravityPointManager.CreateDataTable(elementsWhichDoNotHaveUnitWeightOrMaterial);
            this.ShowForm(dt);
        }

        /// <summary>
        /// Static, so callers without a manager instance can build the problem table. The column
        /// layout matches the one the form setup expects.
        /// </summary>
        public static DataTable CreateDataTable(List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.ALL_MODEL_FAMILY_NAME), typeof(string));
            dt.Columns.Add(Tallenex.Mui.Localization.GetString("columnNameSuperComponentId"), typeof(int));
            dt.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.ID_PARAM), typeof(int));
            dt.Columns.Add(Tallenex.Mui.Localization.GetString("columnNameMissingComponent"), typeof(string));
            dt.Columns.Add("Element", typeof(Element));
            // One row per problem entry. Failing rows are skipped and the rest are still added.
            foreach (Tuple<ElementId, Element, GravityPointMissinCommponent> data in elementsWhichDoNotHaveUnitWeightOrMaterial)
            {
                try
                {
                    DataRow r = dt.NewRow();
                    FillRowData(data, r);
                    dt.Rows.Add(r);
                }
                catch
                {
                }
            }
            return dt;
        }

        /// <summary>
        /// Assembly variant. The caller supplies the header of the reason column, and a sixth
        /// column holds the assembly type name. The nested list is flattened into one row per
        /// problem per assembly.
        /// </summary>
        public static DataTable CreateDataTableAssmblies(List<Tuple<AssemblyInstance, List<Tuple<ElementId, Element, GravityPointMissinCommponent>>>> elementsWhichDoNotHaveUnitWeightOrMaterial, string message)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.ALL_MODEL_FAMILY_NAME), typeof(string));
            dt.Columns.Add(Tallenex.Mui.Localization.GetString("columnNameSuperComponentId"), typeof(int));
            dt.Columns.Add(LabelUtils.GetLabelFor(BuiltInParameter.ID_PARAM), typeof(int));
            dt.Columns.Add(message, typeof(string));
            dt.Columns.Add("Element", typeof(Element));
            dt.Columns.Add("Assembly", typeof(string));
            foreach (Tuple<AssemblyInstance, List<Tuple<ElementId, Element, GravityPointMissinCommponent>>> tuList in elementsWhichDoNotHaveUnitWeightOrMaterial)
            {
                foreach(var data in tuList.Item2)
                {
                    try
                    {
                        DataRow r = dt.NewRow();
                        FillRowData(data, r);
                        // Index 5 is the extra Assembly column; the other cells come from the
                        // shared row filler.
                        r[5] = tuList.Item1.AssemblyTypeName;
                        dt.Rows.Add(r);
                    }
                    catch
                    {
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Shared row filler for the static tables, with the same fallback naming and reason
        /// mapping as the form table. A null element throws here, and callers catch that per row.
        /// </summary>
        public static void FillRowData(Tuple<ElementId, Element, GravityPointMissinCommponent> data, DataRow r)
        {
            string familyAndTypeName = ElementInfoUtils.GetFamilyAndTypeName(data.Item2);
            if (string.IsNullOrWhiteSpace(familyAndTypeName))
            {
                string categoryName = string.Empty;
                if (data.Item2.Category != null && !string.IsNullOrWhiteSpace(data.Item2.Category.Name))
                {
                    categoryName = data.Item2.Category.Name;
                }
                string typeName = string.Empty;
                if (!string.IsNullOrWhiteSpace(data.Item2.Name))
                {
                    typeName = data.Item2.Name;
                }
                if (!string.IsNullOrWhiteSpace(categoryName) && !string.IsNullOrWhiteSpace(typeName))
                {
                    familyAndTypeName = categoryName + ":" + typeName;
                }
                else
                {
                    familyAndTypeName = categoryName + typeName;
                }
            }
            r[0] = familyAndTypeName;
            r[2] = data.Item2.Id.IntegerValue;
            if (data.Item1 != null)
            {
                r[1] = data.Item1.IntegerValue;
            }
            if (data.Item3 == GravityPointMissinCommponent.Material)
            {
                r[3] = Tallenex.Mui.Localization.GetString("messageMaterialNotFound");
            }
            else if (data.Item3 == GravityPointMissinCommponent.UnitWeight)
            {
                r[3] = Tallenex.Mui.Localization.GetString("messageUnitWeightParameterNotFound");
            }
            else if (data.Item3 == GravityPointMissinCommponent.UnitWeightIsZero)
            {
                r[3] = Tallenex.Mui.Localization.GetString("messageUnitWeightParameterEqaulsZero");
            }
            else if (data.Item3 == GravityPointMissinCommponent.NoSolids)
            {
                r[3] = Tallenex.Mui.Localization.GetString("messageElementDoesNotContainSolids");
            }
            r[4] = data.Item2;
        }
        
        /// <summary>
        /// The form is built here but shown later from the Idling handler. That handler opens it
        /// once and, after it closes, reselects the inserted points and unsubscribes. CanShowForm
        /// tells the first idle tick (show) apart from the tick after closing (clean up). The
        /// widths and visibility flags match the five columns built for the table.
        /// </summary>
        private void ShowForm(DataTable dt)
        {
            // The visibility flags hide only the fifth column, which holds the element object.
            this._formProblematicElements = new Common.Forms.FormShowData(dt.DefaultView, Tallenex.Mui.Localization.GetString("FormInsertGravityPointsProblematicElements"), DataGridViewSelectionMode.FullRowSelect, new bool[] { true, true, true, true, false }, new int[] { 200, 75, 75, 200, 10 }, null);

            // Width set wide enough for the visible column widths given above.
            this._formProblematicElements.Width = 595;
            // Single selection, so show-element acts on exactly one problem row.
            this._formProblematicElements.dataGrid.MultiSelect = false;
            this._formProblematicElements.buttonCancel.Text = Tallenex.Mui.Localization.GetString("buttonClose");
            // Removes the OK button so the form has just the close button plus the show-element
            // button added below.
            this._formProblematicElements.TableLayoutPanel1.Controls.Remove(this._formProblematicElements.buttonOK);

            // A show-element button is built in code and placed in the first cell of the form's
            // button layout panel.
            Button buttonShowElement = new Button();
            buttonShowElement.AutoSize = true;
            buttonShowElement.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonShowElement.Location = new System.Drawing.Point(3, 3);
            buttonShowElement.MinimumSize = new Size(80, 23);
            buttonShowElement.Name = "buttonShowElement";
            buttonShowElement.Size = new Size(80, 23);
            buttonShowElement.TabIndex = 1;
            buttonShowElement.Text = Tallenex.Mui.Localization.GetString("buttonShowElement");
            buttonShowElement.UseVisualStyleBackColor = true;
            
            // Both the button click and a double-click on a cell lead to the same select-and-show
            // logic.
            buttonShowElement.Click += this.buttonShowElement_Click;

            this._formProblematicElements.TableLayoutPanel1.Controls.Add(buttonShowElement, 0, 0);

            this._formProblematicElements.dataGrid.CellDoubleClick += this.dataGrid_CellDoubleClick;
            
            // The form is shown from Idling instead of right away; the handler unsubscribes itself
            // once the form has closed.
            this.revitApp.Idling += this.revitApp_Idling;
            
            this.CanShowForm = true;
        }

        private void dataGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            SelectAndShowProblematicElement();
        }

        private void buttonShowElement_Click(object sender, System.EventArgs e)
        {
            SelectAndShowProblematicElement();
        }

        private void SelectAndShowProblematicElement()
        {
            // Does nothing until the form exists and a row is selected.
            if (this._formProblematicElements != null && this._formProblematicElements.dataGrid != null && this._formProblematicElements.dataGrid.SelectedRows != null && this._formProblematicElements.dataGrid.SelectedRows.Count > 0)
            {
                List<ElementId> ids = new List<ElementId>();
                List<Element> elements = new List<Element>();
                foreach (DataGridViewRow r in this._formProblematicElements.dataGrid.SelectedRows)
                {
                    // Reads the element from the hidden column by name; cells that do not hold an
                    // element are skipped.
                    Element e = r.Cells["Element"].Value as Element;
                    if (e != null)
                    {
                        ids.Add(e.Id);
                        elements.Add(e);
                    }
                }
                // Selects the element in the active document first, then asks the UI document to
                // show it.
                SelectionUtils.SelectElementsInDocument(this.revitApp.ActiveUIDocument, elements, true);
                this.revitApp.ActiveUIDocument.ShowElements(ids);
            }
        }

        /// <summary>
        /// Runs on every idle tick while subscribed. Once the form has been shown and is hidden
        /// again, it restores the selection of the inserted points and detaches itself, so it fires
        /// only for this form.
        /// </summary>
        private void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            // Acts only while the form exists and is hidden; while the user has it open, each idle
            // tick does nothing.
            if (this._formProblematicElements != null && !this._formProblematicElements.Visible)
            {
                if (this.CanShowForm)
                {
                    this.CanShowForm = false;
                    // First idle tick after setup: the flag is cleared before showing, so the next
                    // hidden state is read as a closed form.
                    this._formProblematicElements.Show(new FormWrapper());
                }
                else
                {
                    // After closing, the inserted markers are selected again, because showing
                    // problem elements changed the selection.
                    if (this._insertedGravityPoints != null && this._insertedGravityPoints.Count > 0)
                    {
                        SelectionUtils.SelectElementsInDocument(this.revitApp.ActiveUIDocument, this._insertedGravityPoints, true);
                    }

                    // Dropping the form and unsubscribing ends the cycle; a later ShowForm
                    // subscribes again.
                    this._formProblematicElements = null;
                    this.revitApp.Idling -= this.revitApp_Idling;
                }
            }
        }

        /// <summary>
        /// Same select-and-show behaviour as the form buttons, driven by the sending grid's
        /// selection so it works for any grid whose rows hold an Element cell.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, System.EventArgs args)
        {
            DataGridView dg = sender as DataGridView;
            if (dg != null && dg.SelectedRows != null && dg.SelectedRows.Count > 0)
            {
                List<ElementId> ids = new List<ElementId>();
                List<Element> elements = new List<Element>();
                foreach (DataGridViewRow r in dg.SelectedRows)
                {
                    Element e = r.Cells["Element"].Value as Element;
                    if (e != null)
                    {
                        ids.Add(e.Id);
                        elements.Add(e);
                    }
                }
                SelectionUtils.SelectElementsInDocument(this.revitApp.ActiveUIDocument, elements, true);
                this.revitApp.ActiveUIDocument.ShowElements(ids);
            }
        }

        /// <summary>
        /// Collects every element, expanding parents into their members, and computes a single
        /// combined point. Returns null if the collection is empty or if any element blocks the
        /// point.
        /// </summary>
        private List<ElementsPointDouble> ComputeOneGravityPointForAll(ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            List<ElementsPointDouble> elementGravityPoints = null;

            // Expansion also fills the parent map and visited parents, which this computation
            // needs to label problem entries.
            List<Element> allElementsAndSubElements = new List<Element>();
            CollectAllElementsForSelectedElements(ref allElementsAndSubElements);
            if (allElementsAndSubElements != null && allElementsAndSubElements.Count > 0)
            {
                XYZ gravityPoint = null;
                double mass = 0;
                // The zero origin keeps the result in absolute coordinates; the mass comes back in
                // kilograms.
                ComputeOneGravityPointForAllElements(allElementsAndSubElements, ref gravityPoint, this._originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial, ref mass);
                if (gravityPoint != null)
                {
                    elementGravityPoints = new List<ElementsPointDouble>();
                    // The entry lists every collected element, so the insertion path writes
                    // parameters only when exactly one element was collected.
                    elementGravityPoints.Add(new ElementsPointDouble(gravityPoint, allElementsAndSubElements, mass));
                }
            }
            return elementGravityPoints;
        }

        /// <summary>
        /// Decides one point per selected element, or per parent. The checks run in this order:
        /// curtain wall, assembly, group, nested family, truss, plain element. The first match
        /// wins, so an element that is both in a group and in an assembly is handled as an
        /// assembly. The truss test compares against a category id constant. Returns null when no
        /// point could be computed.
        /// </summary>
        private List<ElementsPointDouble> ComputeGravityPointsForAll(ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial)
        {
            try
            {
                //element gravity points...
                List<ElementsPointDouble> elementGravityPoints = new List<ElementsPointDouble>();
                // Members of a parent already handled earlier in this loop return null from their
                // helper, so selecting several members of one parent gives one point.
                foreach (Element e in this._selectedElements)
                {
                    // Curtain wall itself, or a family instance hosted by a wall that has a
                    // curtain grid.
                    if ((e is Wall && (e as Wall).CurtainGrid != null) || (e is FamilyInstance && ((e as FamilyInstance).Host != null) && ((e as FamilyInstance).Host is Wall) && (((e as FamilyInstance).Host as Wall).CurtainGrid != null)))
                    {
                        //Curtain wall or Curtain wall element family instance
                        CalculateGravityPointForCurtainWallElement(this._originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if ((e is AssemblyInstance) || ((e.AssemblyInstanceId != null) && e.AssemblyInstanceId.IntegerValue != -1))
                    {
                        //Assembly instance
                        CalculateGravityPointForAssemblyElement(this._originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if ((e is Group) || ((e.GetGroup() != null)))
                    {
                        //Group instance
                        CalculateGravityPointForGroupElement(this._originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if ((e is FamilyInstance) && (((e as FamilyInstance).GetSubComponents() != null) || (((e as FamilyInstance).SuperComponent != null))))
                    {
                        //Nested family instance with sub components or some sub component
                        CalculateGravityPointForNestedElement(this._originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else if ((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == -2001336) || ((e is FamilyInstance) && ((e as FamilyInstance).Host != null) && ((e as FamilyInstance).Host.Category != null) && ((e as FamilyInstance).Host.Category.Id != null) && ((e as FamilyInstance).Host.Category.Id.IntegerValue == -2001336)))
                    {
                        //Truss or Truss family instance  -2001336
                        CalculateGravityPointForStructuralTrussElement(this._originLocation, ref elementGravityPoints, ref elementsWhichDoNotHaveUnitWeightOrMaterial, e);
                    }
                    else
                    {
                        // Plain element: it is mapped to itself so that its problem rows carry its
                        // own id in the parent column.
                        XYZ gravityPoint = null;
                        if (!(this._elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue)))
                        {
                            this._elementIdParentIdDictionary.Add(e.Id.IntegerValue, e.Id);
                        }
                        double mass = 0;
                        // Mass in kilograms is written into mass only on success; on failure no
                        // point is added and reasons go into the problem list.
                        ComputeElementGravityPoint(this._originLocation, ref gravityPoint, e, ref elementsWhichDoNotHaveUnitWeightOrMaterial, ref mass);
                        if (gravityPoint != null)
                        {
                            elementGravityPoints.Add(new ElementsPointDouble(gravityPoint, new List<Element>() { e }, mass));
                        }
                    }
                }

                // An empty result becomes null, which callers read as nothing computed.
                if (elementGravityPoints != null && elementGravityPoints.Count > 0)
                {
                    return elementGravityPoints;
                }

                return null;
            }
            catch (Exception e)
            {
                // Any exception shows an error box and returns null, which drops points already
                // computed in this loop.
                System.Windows.Forms.MessageBox.Show(e.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Resets _elementIdParentIdDictionary on every call, but not _parentsId. When the same
        /// manager instance is reused, a parent already visited makes its Get…Elements helper
        /// return null, and the result is then 0.
        /// </summary>
        public double CalculateMassForElement(Element e, bool lookForSuperElement)
        {
            double massValue = 0;
            try
            {
                // A new map per call, so parent ids from earlier work do not leak into this mass.
                this._elementIdParentIdDictionary = new Dictionary<int, ElementId>();
                List<Element> allElementsAndSubElements = new List<Element>();
                // With lookForSuperElement false, every branch is skipped and only the element
                // itself is weighed. The branch order here checks trusses before groups, unlike
                // the multi-point path.
                if (lookForSuperElement && ((e is Wall && (e as Wall).CurtainGrid != null) || (e is FamilyInstance && ((e as FamilyInstance).Host != null) && ((e as FamilyInstance).Host is Wall) && (((e as FamilyInstance).Host as Wall).CurtainGrid != null))))
                {
                    //Wall
                    ElementId parentId = null;
                    Element parentElement = null;
                    allElementsAndSubElements = GetAllCurtainGridElements(e, ref parentId, ref parentElement);
                    AddToParentElementDictionay(allElementsAndSubElements, parentId);                    
                }
                else if (lookForSuperElement && ((e is AssemblyInstance) || ((e.AssemblyInstanceId != null) && e.AssemblyInstanceId.IntegerValue != -1)))
                {
                    //Assembly instance
                    ElementId parentId = null;
                    Element parentElement = null;
                    allElementsAndSubElements = GetAllAssemblyElements(e, ref parentId, ref parentElement);
                    AddToParentElementDictionay(allElementsAndSubElements, parentId); 
                }
                else if(lookForSuperElement &&((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == -2001336) || ((e is FamilyInstance) && ((e as FamilyInstance).Host != null) && ((e as FamilyInstance).Host.Category != null) && ((e as FamilyInstance).Host.Category.Id != null) && ((e as FamilyInstance).Host.Category.Id.IntegerValue == -2001336))))
                {
                    //Truss or Truss family instance  -2001336
                    ElementId parentId = null;
                    Element parentElement = null;
                    allElementsAndSubElements = GetAllTrussElements(e, ref parentId, ref parentElement);
                    AddToParentElementDictionay(allElementsAndSubElements, parentId);
                }
                else if (lookForSuperElement && ((e is Group) || ((e.GetGroup() != null))))
                {
                    //Group
                    ElementId parentId = null;
                    Element parentElement = null;
                    allElementsAndSubElements = GetAllGroupElements(e, ref parentId, ref parentElement);
                    AddToParentElementDictionay(allElementsAndSubElements, parentId);
                }
                else if (lookForSuperElement && (e is FamilyInstance) && (((e as FamilyInstance).GetSubComponents() != null) || (((e as FamilyInstance).SuperComponent != null))))
                {
                    ElementId parentId = null;
                    Element parentElement = null;
                    allElementsAndSubElements = GetAllNestedElements(e, ref parentId, ref parentElement);
                    AddToParentElementDictionay(allElementsAndSubElements, parentId);
                }
                else
                {
                    // No parent expansion: just the given element is weighed.
                    allElementsAndSubElements.Add(e);
                }

                // Returns kilograms, or 0 when expansion produced an empty or null list or any
                // element could not be weighed.
                massValue = CalculateMassForElements(allElementsAndSubElements);
            }
            catch
            {
            }
            return massValue;
        }

        /// <summary>
        /// Mass-only variant that returns 0 instead of reporting problems. It returns 0 as soon as
        /// any element has no solids or any solid is missing data, so 0 means either "unknown" or
        /// "empty input".
        /// </summary>
        private double CalculateMassForElements(List<Element> elementsForCalculation)
        {
            //all elements mass in kilograms...
            try
            {
                double entireElementMassKG = 0;
                int solidCount = 0, solidWithMassCount = 0;
                // Stops at the first element or solid that blocks the result, so later elements
                // are not visited.
                foreach (Element element in elementsForCalculation)
                {
                    List<Solid> solids = SolidUtilities.GetSolids(element);
                    if (solids != null && solids.Count > 0)
                    {
                        int foundSolids = 0;
                        foreach (Solid solid in solids)
                        {
                            bool weightCalculated = false;
                            double massKgForSolid = 0;
                            GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;
                            // Zero-volume solids are neither counted nor weighed, so they never
                            // block the result.
                            if (solid != null && solid.Volume > 0)
                            {
                                solidCount++;
                                foundSolids++;
                                try
                                {
                                    CalculateMassForSolidFromFirstFaceAndItsMass(ref entireElementMassKG, solid, ref weightCalculated, ref massKgForSolid, ref solidMissingComponent, element);
                                }
                                catch
                                {
                                }
                            }
                            // A counted solid whose mass step threw before setting a reason does
                            // not return early, but it leaves solidCount above solidWithMassCount,
                            // so the final check returns 0.
                            if (weightCalculated)
                            {
                                solidWithMassCount++;
                            }
                            else if (solidMissingComponent != GravityPointMissinCommponent.None)
                            {
                                return 0;
                            }
                        }
                        if (foundSolids == 0)
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
                // Nonzero only when at least one solid was counted and every counted solid got a
                // mass.
                if (solidCount > 0 && solidCount == solidWithMassCount)
                {
                    return entireElementMassKG;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                // The exception is written to the debug output and 0 is returned.
                DebugUtils.WriteLine(e);
            }
            return 0;
        }

        /// <summary>
        /// Builds the list of link documents and instances used to transform centroids, and always
        /// appends the host document. Failures while reading links leave just the host entry.
        /// </summary>
        public void FillAllDocumentsInformation()
        {
            this._allDocumentInformationData = new List<DocumentInfo>();
            try
            {
                // Collects link instances of the active document, then their documents, and builds
                // one info entry per link.
                List<Element> linkedDocumentsInList = DocumentUtils.GetLinkedDocumentsInstances(revitApp.ActiveUIDocument.Document);
                this._allDocumentInformationData = DocumentInfo.GetLinkedDocumentsInformation(this.revitApp.ActiveUIDocument.Document, DocumentUtils.GetLinkedDocumentsFromLinkElements(linkedDocumentsInList, this.revitApp.ActiveUIDocument.Document));
            }
            catch
            {
            }
            // Guards against the link lookup returning null so the host entry can still be added.
            if (this._allDocumentInformationData == null)
            {
                this._allDocumentInformationData = new List<DocumentInfo>();
            }
            // The host entry has no link instance, so TransformPointIfNeeded skips it and host
            // centroids stay untransformed.
            DocumentInfo currentDocument = new DocumentInfo(revitApp.ActiveUIDocument.Document, null);
            this._allDocumentInformationData.Add(currentDocument);
        }

        private void CollectAllElementsForSelectedElements(ref List<Element> allElementsAndSubElements)
        {
            // Null entries in the selection are skipped.
            foreach (Element e in this._selectedElements)
            {
                if (e != null)
                {
                    // Same classification as the multi-point path, but the branch order checks
                    // trusses before groups; every branch only gathers members into one list.
                    if ((e is Wall && (e as Wall).CurtainGrid != null) || (e is FamilyInstance && ((e as FamilyInstance).Host != null) && ((e as FamilyInstance).Host is Wall) && (((e as FamilyInstance).Host as Wall).CurtainGrid != null)))
                    {
                        //Wall
                        ElementId parentId = null;
                        Element parentElement = null;
                        List<Element> gravFamInstances = GetAllCurtainGridElements(e, ref parentId, ref parentElement);
                        AddToParentElementDictionay(gravFamInstances, parentId); 
                        // A null list means the parent was already visited or could not be
                        // resolved; nothing is added in that case.
                        if (gravFamInstances != null && gravFamInstances.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(gravFamInstances);
                        }
                    }
                    else if ((e is AssemblyInstance) || ((e.AssemblyInstanceId != null) && e.AssemblyInstanceId.IntegerValue != -1))
                    {
                        //Assembly instance
                        ElementId parentId = null;
                        Element parentElement = null;
                        List<Element> assemblyElements = GetAllAssemblyElements(e, ref parentId, ref parentElement);
                        AddToParentElementDictionay(assemblyElements, parentId); 
                        if (assemblyElements != null && assemblyElements.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(assemblyElements);
                        }
                    }
                    else if ((e.Category != null && e.Category.Id != null && e.Category.Id.IntegerValue == -2001336) || ((e is FamilyInstance) && ((e as FamilyInstance).Host != null) && ((e as FamilyInstance).Host.Category != null) && ((e as FamilyInstance).Host.Category.Id != null) && ((e as FamilyInstance).Host.Category.Id.IntegerValue == -2001336)))
                    {
                        //Truss or Truss family instance  -2001336
                        ElementId parentId = null;
                        Element parentElement = null;
                        List<Element> rods = GetAllTrussElements(e, ref parentId, ref parentElement);
                        AddToParentElementDictionay(rods, parentId); 
                        if (rods != null && rods.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(rods);
                        }
                    }
                    else if ((e is Group) || ((e.GetGroup() != null)))
                    {
                        //Group family instance
                        ElementId parentId = null;
                        Element parentElement = null;
                        List<Element> groupElements = GetAllGroupElements(e, ref parentId, ref parentElement);
                        AddToParentElementDictionay(groupElements, parentId); 
                        if (groupElements != null && groupElements.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(groupElements);
                        }
                    }
                    else if ((e is FamilyInstance) && (((e as FamilyInstance).GetSubComponents() != null) || (((e as FamilyInstance).SuperComponent != null))))
                    {
                        //Nested family instance with sub components or some sub component
                        ElementId parentId = null;
                        Element parentElement = null;
                        List<Element> allSubComponents = GetAllNestedElements(e, ref parentId, ref parentElement);
                        AddToParentElementDictionay(allSubComponents, parentId); 

                        if (allSubComponents != null && allSubComponents.Count > 0)
                        {
                            allElementsAndSubElements.AddRange(allSubComponents);
                        }
                    }
                    else
                    {
                        // Plain elements map to themselves, as in the multi-point path.
                        if (!(this._elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue)))
                        {
                            this._elementIdParentIdDictionary.Add(e.Id.IntegerValue, e.Id);
                        }
                        allElementsAndSubElements.Add(e);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each member id to the id of its top-level parent. The first mapping wins and later
        /// parents are ignored. This feeds the super-component column of the problem list and the
        /// distinct-parent count of expected points.
        /// </summary>
        private void AddToParentElementDictionay(List<Element> elements, ElementId parentId)
        {
            // A null list, as returned for an already visited parent, adds nothing.
            if (elements != null && parentId != null)
            {
                foreach (Element el in elements)
                {
                    try
                    {
                        if (el != null && el.Id != null)
                        {
                            // An id already mapped keeps its first parent, so an element reachable
                            // through two parents is labelled with the one seen first.
                            if (!(this._elementIdParentIdDictionary.ContainsKey(el.Id.IntegerValue)))
                            {
                                this._elementIdParentIdDictionary.Add(el.Id.IntegerValue, parentId);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The helpers GetAllNestedElements, GetAllTrussElements, GetAllGroupElements,
        /// GetAllCurtainGridElements and GetAllAssemblyElements resolve the top-level parent of e.
        /// They return its members only the first time that parent is seen, tracked through
        /// _parentsId. This way, selecting several members of the same parent yields only one point
        /// for that parent. A later visit returns null, but it still sets parentId and
        /// parentElement.
        /// </summary>
        private List<Element> GetAllNestedElements(Element e, ref ElementId parentId, ref Element parentElement)
        {
            try
            {
                // Resolves the top-most super component through an element extension; the cast
                // throws for non-family elements and the catch returns null.
                FamilyInstance mostSuperiorComponentCategryInstance = (e as FamilyInstance).GetSuperComponentFromElement();
                if (mostSuperiorComponentCategryInstance != null)
                {
                    parentId = mostSuperiorComponentCategryInstance.Id;
                    parentElement = mostSuperiorComponentCategryInstance;
                    if (this._parentsId != null && !this._parentsId.Contains(parentId))
                    {
                        this._parentsId.Add(parentId);
                        List<Element> allSubComponents = new List<Element>();
                        // Gathers the lowest-level sub components of the top component into the
                        // list.
                        mostSuperiorComponentCategryInstance.GetAllLowestLevelSubcomonents(ref allSubComponents, false);
                        // Members without any positive-volume solid are removed before any mass is
                        // computed.
                        CleanCollectionFromElementsWithNoSolids(ref allSubComponents);
                        return allSubComponents;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        private List<Element> GetAllTrussElements(Element e, ref ElementId parentId, ref Element parentElement)
        {
            try
            {
                // A non-truss element that reaches this line without being a FamilyInstance throws
                // on the cast. The catch below turns that into a null result.
                Truss mostSuperiorComponentCategryInstance = e as Truss;
                if (mostSuperiorComponentCategryInstance == null)
                {
                    // Non-truss elements go through their host; a host that is not a truss gives
                    // null and nothing is returned.
                    mostSuperiorComponentCategryInstance = (e as FamilyInstance).Host as Truss;
                }
                if (mostSuperiorComponentCategryInstance != null)
                {
                    parentId = mostSuperiorComponentCategryInstance.Id;
                    parentElement = mostSuperiorComponentCategryInstance;
                    if (this._parentsId != null && !this._parentsId.Contains(parentId))
                    {
                        this._parentsId.Add(parentId);
                        List<Element> trussMembers = new List<Element>();
                        // Fills the list with the truss members through the truss helper, then
                        // drops members without solids.
                        TrussUtils.GetAllTrussMembers(mostSuperiorComponentCategryInstance, ref trussMembers);
                        CleanCollectionFromElementsWithNoSolids(ref trussMembers);
                        return trussMembers;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Drops elements that have no solid with positive volume, so that sub-elements such as
        /// empty nested families do not turn the whole parent into a NoSolids failure. The removal
        /// list is collected first, because removing items while indexing would skip elements.
        /// </summary>
        private static void CleanCollectionFromElementsWithNoSolids(ref List<Element> elements)
        {
            try
            {
                List<Element> elementsWithNoSolids = new List<Element>();
                // Iterates by index without removing; removal happens in the second loop over the
                // collected list.
                for (int i = 0; i < elements.Count; i++)
                {
                    List<Solid> solids = SolidUtilities.GetSolids(elements[i]);
                    // An element with no solids at all is marked for removal right away.
                    if (solids == null || (solids != null && solids.Count == 0))
                    {
                        elementsWithNoSolids.Add(elements[i]);
                        continue;
                    }

                    bool foundValidSolid = false;
                    foreach (Solid s in solids)
                    {
                        // Any one solid with positive volume keeps the element in the list.
                        if (s != null && s.Volume > 0)
                        {                  
                            foundValidSolid = true;
                        }
                    }

                    if (!foundValidSolid)
                    {
                        elementsWithNoSolids.Add(elements[i]);
                    }
                }
                foreach (Element element in elementsWithNoSolids)
                {
                    elements.Remove(element);
                }
            }
            catch (Exception e)
            {
                // An exception leaves the list as it was at that moment; removals only start after
                // the scan is complete.
                DebugUtils.WriteLine(e);
            }
        }

        private List<Element> GetAllGroupElements(Element e, ref ElementId parentId, ref Element parentElement)
        {
            try
            {
                Group mostSuperiorComponentCategryInstance = e as Group;
                // An element that is not itself a group is resolved to the group that contains it.
                if (mostSuperiorComponentCategryInstance == null && !(e is Group))
                {
                    mostSuperiorComponentCategryInstance = e.GetGroup();
                }
                // GetGroupElements is called before the null check on the group. If no group is
                // found, the resulting exception is swallowed and the method returns null.
                List<Element> groupElements = mostSuperiorComponentCategryInstance.GetGroupElements();
                // A group without direct members is not treated as a parent, so parentId is left
                // unset.
                if (mostSuperiorComponentCategryInstance != null && (groupElements != null && groupElements.Count > 0))
                {
                    parentId = mostSuperiorComponentCategryInstance.Id;
                    parentElement = mostSuperiorComponentCategryInstance;
                    if (this._parentsId != null && !this._parentsId.Contains(parentId))
                    {
                        this._parentsId.Add(parentId);
                        // Members are collected from the group through an extension and cleaned of
                        // elements without solids.
                        List<Element> allGroupElements = mostSuperiorComponentCategryInstance.GetAllGroupElements();
                        CleanCollectionFromElementsWithNoSolids(ref allGroupElements);
                        return allGroupElements;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        private List<Element> GetAllCurtainGridElements(Element e, ref ElementId parentId, ref Element parentElement)
        {
            try
            {
                Wall wall = e as Wall;
                if (wall == null)
                {
                    // A panel or mullion instance resolves to its host wall; a non-family element
                    // throws on the cast and gives null through the catch.
                    wall = (e as FamilyInstance).Host as Wall;
                }
                if (wall != null && wall.CurtainGrid != null)
                {
                    parentId = wall.Id;
                    parentElement = wall;
                    if (this._parentsId != null && !this._parentsId.Contains(parentId))
                    {
                        this._parentsId.Add(parentId);
                        //element curtain panels and mullions collection...
                        List<Element> gravityFamilyInstances = wall.Document.GetAllCurtainGridPanelsAndMullions(wall.CurtainGrid);
                        CleanCollectionFromElementsWithNoSolids(ref gravityFamilyInstances);
                        return gravityFamilyInstances;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        private List<Element> GetAllAssemblyElements(Element e, ref ElementId parentId, ref Element parentElement)
        {
            try
            {
                AssemblyInstance asi = e as AssemblyInstance;
                // Members resolve their assembly through AssemblyInstanceId; an invalid id leaves
                // asi null and nothing is returned.
                if (asi == null && (e.AssemblyInstanceId != null && e.AssemblyInstanceId != Autodesk.Revit.DB.ElementId.InvalidElementId))
                {
                    asi = CollectorUtils.GetElement(e.Document, e.AssemblyInstanceId) as AssemblyInstance;
                }
                if (asi != null)
                {
                    parentId = asi.Id;
                    parentElement = asi;
                    if (this._parentsId != null && !this._parentsId.Contains(parentId))
                    {
                        this._parentsId.Add(parentId);
                        // All assembly members are collected through the assembly helper and
                        // cleaned of elements without solids.
                        List<Element> gravityFamilyInstances = AssemblyUtils.GetAllAssemblyElements(asi);
                        CleanCollectionFromElementsWithNoSolids(ref gravityFamilyInstances);
                        return gravityFamilyInstances;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        private void CalculateGravityPointForCurtainWallElement(XYZ originLocation, ref List<ElementsPointDouble> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                ElementId parentId = null;
                Element parentElement = null;
                // Resolves the wall and its members; null for a wall already handled in this run.
                List<Element> gravityFamilyInstances = GetAllCurtainGridElements(e, ref parentId, ref parentElement);
                AddToParentElementDictionay(gravityFamilyInstances, parentId); 
                if (gravityFamilyInstances != null && gravityFamilyInstances.Count > 0)
                {
                    XYZ gravityPoint = null;
                    //create one gravity point for all elements...
                    double mass = 0;
                    // All panels and mullions are combined into one centre; any member problem
                    // suppresses the point and is listed.
                    ComputeOneGravityPointForAllElements(gravityFamilyInstances, ref gravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial, ref mass);
                    if (gravityPoint != null)
                    {
                        // The entry names only the wall, so parameters written later go to the
                        // wall.
                        elementGravityPoints.Add(new ElementsPointDouble(gravityPoint, new List<Element>() { parentElement }, mass));
                    }
                }
            }
            catch
            {
            }
        }

        private void CalculateGravityPointForAssemblyElement(XYZ originLocation, ref List<ElementsPointDouble> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                ElementId parentId = null;
                Element parentElement = null;
                // Resolves the assembly and its members; null for an assembly already handled in
                // this run.
                List<Element> gravityFamilyInstances = GetAllAssemblyElements(e, ref parentId, ref parentElement);
                AddToParentElementDictionay(gravityFamilyInstances, parentId);
                if (gravityFamilyInstances != null && gravityFamilyInstances.Count > 0)
                {
                    XYZ gravityPoint = null;
                    //create one gravity point for all elements...
                    double mass = 0;
                    ComputeOneGravityPointForAllElements(gravityFamilyInstances, ref gravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial, ref mass);
                    if (gravityPoint != null)
                    {
                        // The point is attributed to the assembly instance, not to the selected
                        // member.
                        elementGravityPoints.Add(new ElementsPointDouble(gravityPoint, new List<Element>() { parentElement }, mass));
                    }
                }
            }
            catch
            {
            }
        }

        private void CalculateGravityPointForGroupElement(XYZ originLocation, ref List<ElementsPointDouble> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            try
            {
                ElementId parentId = null;
                Element parentElement = null;
                // Resolves the group and its members; null for a group already handled in this
                // run.
                List<Element> groupMembers = GetAllGroupElements(e, ref parentId, ref parentElement);
                AddToParentElementDictionay(groupMembers, parentId); 
                if (groupMembers != null && groupMembers.Count > 0)
                {
                    XYZ gravityPoint = null;
                    //create one gravity point for all elements...
                    double mass = 0;
                    ComputeOneGravityPointForAllElements(groupMembers, ref gravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial, ref mass);
                    if (gravityPoint != null)
                    {
                        // The point is attributed to the group, not to the selected member.
                        elementGravityPoints.Add(new ElementsPointDouble(gravityPoint, new List<Element>() { parentElement }, mass));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike the curtain wall, assembly and group variants, this has no try block, so an
        /// exception reaches the caller's catch, which shows it and drops every point computed so
        /// far.
        /// </summary>
        private void CalculateGravityPointForNestedElement(XYZ originLocation, ref List<ElementsPointDouble> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            ElementId parentId = null;
            Element parentElement = null;
            List<Element> allSubComponents = GetAllNestedElements(e, ref parentId, ref parentElement);
            AddToParentElementDictionay(allSubComponents, parentId); 
            if (allSubComponents != null && allSubComponents.Count > 0)
            {
                XYZ nestedGravityPoint = null;
                //create one gravity point for entire nested element...
                double mass = 0;
                ComputeOneGravityPointForAllElements(allSubComponents, ref nestedGravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial, ref mass);
                if (nestedGravityPoint != null)
                {
                    // The point is attributed to the top-most super component.
                    elementGravityPoints.Add(new ElementsPointDouble(nestedGravityPoint, new List<Element>() { parentElement }, mass));
                }
            }
        }

        /// <summary>
        /// No try block here either; exceptions propagate to ComputeGravityPointsForAll.
        /// </summary>
        private void CalculateGravityPointForStructuralTrussElement(XYZ originLocation, ref List<ElementsPointDouble> elementGravityPoints, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, Element e)
        {
            ElementId parentId = null;
            Element parentElement = null;
            List<Element> allRods = GetAllTrussElements(e, ref parentId, ref parentElement);
            AddToParentElementDictionay(allRods, parentId);
            if (allRods != null && allRods.Count > 0)
            {
                XYZ trussGravityPoint = null;
                //create one gravity point for entire Structural truss Framing element, or for nested trusses...
                double mass = 0;
                ComputeOneGravityPointForAllElements(allRods, ref trussGravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial, ref mass);
                if (trussGravityPoint != null)
                {
                    // The point is attributed to the resolved truss.
                    elementGravityPoints.Add(new ElementsPointDouble(trussGravityPoint, new List<Element>() { parentElement }, mass));
                }
            }
        }

        /// <summary>
        /// Computes one combined centre and mass for a set of elements. A point is produced only if
        /// every positive-volume solid of every element got a mass and no element lacked solids
        /// entirely. Any gap leaves nestedGravityPoint null and adds a (parent id, element, reason)
        /// entry to the problem list. The parent id is taken from _elementIdParentIdDictionary, so
        /// that dictionary must be filled for these elements before this is called.
        /// </summary>
        private void ComputeOneGravityPointForAllElements(List<Element> subComponents, ref XYZ nestedGravityPoint, XYZ originLocation, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, ref double computetWeight)
        {
            // Cleared first, so any early exit or exception leaves the caller with a null point.
            nestedGravityPoint = null;
            try
            {
                double entireElementMassKG = 0;
                List<Tuple<double, XYZ>> solidsMassAndCenter = new List<Tuple<double, XYZ>>();
                // solidCount counts positive-volume solids; elementWeightCount counts elements
                // that contributed no such solid, and any nonzero value blocks the point.
                int solidCount = 0;
                int elementWeightCount = 0;
                foreach (Element e in subComponents)
                {
                    List<Solid> solids = SolidUtilities.GetSolids(e);
                    if (solids != null && solids.Count > 0)
                    {
                        int foundSolids = 0;
                        foreach (Solid s in solids)
                        {
                            bool calculateWeight = false;
                            double massKgForSolid = 0;
                            GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;
                            if (s != null && s.Volume > 0)
                            {
                                solidCount++;
                                foundSolids++;
                                //calculate weight for the solid...
                                try
                                {
                                    // Adds the solid's mass to the running total only on success;
                                    // massKgForSolid then holds that solid's share.
                                    CalculateMassForSolidFromFirstFaceAndItsMass(ref entireElementMassKG, s, ref calculateWeight, ref massKgForSolid, ref solidMissingComponent, e);
                                }
                                catch
                                {
                                }
                            }
                            if (calculateWeight)
                            {
                                // Centroids are taken in the element's own document coordinates
                                // and moved into host coordinates below.
                                XYZ solidCenter = s.ComputeCentroid();
                                //check if any need to transform located point...
                                solidCenter = TransformPointIfNeeded(e, s, solidCenter);
                                if (solidCenter != null)
                                {
                                    solidsMassAndCenter.Add(new Tuple<double, XYZ>(massKgForSolid, solidCenter));
                                }
                            }
                            else if (solidMissingComponent != GravityPointMissinCommponent.None)
                            {
                                // Problem entries carry the parent id when the member is in the
                                // map; otherwise the parent cell is left null.
                                if (this._elementIdParentIdDictionary != null && this._elementIdParentIdDictionary.Count > 0 && this._elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                                {
                                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(this._elementIdParentIdDictionary[e.Id.IntegerValue], e, solidMissingComponent));
                                }
                                else
                                {
                                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, solidMissingComponent));
                                }
                            }
                        }
                        // The element had solids, but all of them had zero volume. It is reported
                        // as NoSolids and counted, which blocks the combined point.
                        if (foundSolids == 0)
                        {
                            elementWeightCount++;
                            if (this._elementIdParentIdDictionary != null && this._elementIdParentIdDictionary.Count > 0 && this._elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(this._elementIdParentIdDictionary[e.Id.IntegerValue], e, GravityPointMissinCommponent.NoSolids));
                            }
                            else
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, GravityPointMissinCommponent.NoSolids));
                            }
                        }
                    }
                    else
                    {
                        elementWeightCount++;
                        if (this._elementIdParentIdDictionary != null && this._elementIdParentIdDictionary.Count > 0 && this._elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(this._elementIdParentIdDictionary[e.Id.IntegerValue], e, GravityPointMissinCommponent.NoSolids));
                        }
                        else
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, GravityPointMissinCommponent.NoSolids));
                        }
                    }
                }
                // All-or-nothing rule: one element with no solids, or one solid without mass,
                // suppresses the whole point. A partial centre would be misleading. solidCount ==
                // solidsMassAndCenter.Count also fails when a centroid transform returned null.
                if ((elementWeightCount == 0 && solidCount != 0) && solidsMassAndCenter != null && solidsMassAndCenter.Count > 0 && solidCount == solidsMassAndCenter.Count)
                {
                    if (solidsMassAndCenter != null && solidsMassAndCenter.Count > 0)
                    {
                        // The positive-total check keeps the division in the averaging step safe.
                        if (entireElementMassKG > 0)
                        {
                            double x, y, z;
                            CalculateXYZForSolidFromLocationPoint(originLocation, entireElementMassKG, solidsMassAndCenter, out x, out y, out z);
                            // The mass output is written only together with the point.
                            computetWeight = entireElementMassKG;
                            nestedGravityPoint = new XYZ(x, y, z);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Elements from linked documents report geometry in their own coordinates. Each matching
        /// link instance's transform is applied in turn. If a transform fails, the centroid falls
        /// back to the untransformed value, which also discards any transform already applied in
        /// this loop.
        /// </summary>
        private XYZ TransformPointIfNeeded(Element e, Solid s, XYZ centroid)
        {
            if (this._allDocumentInformationData != null)
            {
                // Looks up the link entries that apply to this element.
                List<DocumentInfo> connectedDocumentInfoForElement = DocumentInfo.GetLinkedDocumentEPP(this._allDocumentInformationData, e);
                if (connectedDocumentInfoForElement != null && connectedDocumentInfoForElement.Count > 0)
                {
                    //transform centroid point...
                    foreach (DocumentInfo di in connectedDocumentInfoForElement)
                    {
                        if (di != null && di.instance != null)
                        {
                            try
                            {
                                // The link instance's transform maps the point from link
                                // coordinates into host coordinates.
                                centroid = di.instance.GetTransform().OfPoint(centroid);
                            }
                            catch
                            {
                                //problems with transform!?!
                                centroid = s.ComputeCentroid();
                            }
                        }
                    }
                }
            }
            return centroid;
        }

        /// <summary>
        /// Single-element version of the combined computation. It uses the same
        /// all-solids-must-have-mass rule, but reports missing solids per element. On success it
        /// writes the mass to computedMassKG. On failure that value is left untouched.
        /// </summary>
        private void ComputeElementGravityPoint(XYZ originLocation, ref XYZ gravityPoint, Element e, ref List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial, ref double computedMassKG)
        {
            // Cleared first so any exit without success leaves null.
            gravityPoint = null;
            List<Solid> solids = SolidUtilities.GetSolids(e);
            if (solids != null && solids.Count > 0)
            {
                double entireElementMassKG = 0;
                List<Tuple<double, XYZ>> solidsMassAndCenter = new List<Tuple<double, XYZ>>();
                int solidCount = 0;
                try
                {
                    foreach (Solid s in solids)
                    {
                        GravityPointMissinCommponent solidMissingComponent = GravityPointMissinCommponent.None;
                        bool calculateWeight = false;
                        double massKgForSolid = 0;
                        // Zero-volume solids are neither counted nor weighed.
                        if (s != null && s.Volume > 0)
                        {
                            solidCount++;
                            try
                            {
                                CalculateMassForSolidFromFirstFaceAndItsMass(ref entireElementMassKG, s, ref calculateWeight, ref massKgForSolid, ref solidMissingComponent, e);
                            }
                            catch
                            {
                            }
                        }
                        if (calculateWeight)
                        {
                            XYZ solidCenter = s.ComputeCentroid();
                            //check if any need to transform located point...
                            solidCenter = TransformPointIfNeeded(e, s, solidCenter);
                            if (solidCenter != null)
                            {
                                solidsMassAndCenter.Add(new Tuple<double, XYZ>(massKgForSolid, solidCenter));
                            }
                        }
                        else if (solidMissingComponent != GravityPointMissinCommponent.None)
                        {
                            // A failing solid is reported with its reason, labelled with the
                            // parent id when the element is in the map.
                            if (this._elementIdParentIdDictionary != null && this._elementIdParentIdDictionary.Count > 0 && this._elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(this._elementIdParentIdDictionary[e.Id.IntegerValue], e, solidMissingComponent));
                            }
                            else
                            {
                                elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, solidMissingComponent));
                            }
                        }
                    }
                    // Every counted solid must have a centre and a mass. When one failed, no point
                    // results, and its reason was already recorded above.
                    if (solidCount != 0 && solidCount == solidsMassAndCenter.Count)
                    {
                        if (solidsMassAndCenter != null && solidsMassAndCenter.Count > 0 && entireElementMassKG > 0)
                        {
                            double x, y, z;
                            CalculateXYZForSolidFromLocationPoint(originLocation, entireElementMassKG, solidsMassAndCenter, out x, out y, out z);
                            computedMassKG = entireElementMassKG;
                            gravityPoint = new XYZ(x, y, z);
                        }
                    }
                    else if (solidCount == 0)
                    {
                        if (this._elementIdParentIdDictionary != null && this._elementIdParentIdDictionary.Count > 0 && this._elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(this._elementIdParentIdDictionary[e.Id.IntegerValue], e, GravityPointMissinCommponent.NoSolids));
                        }
                        else
                        {
                            elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, GravityPointMissinCommponent.NoSolids));
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                // A null or empty solid list is reported as NoSolids.
                if (this._elementIdParentIdDictionary != null && this._elementIdParentIdDictionary.Count > 0 && this._elementIdParentIdDictionary.ContainsKey(e.Id.IntegerValue))
                {
                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(this._elementIdParentIdDictionary[e.Id.IntegerValue], e, GravityPointMissinCommponent.NoSolids));
                }
                else
                {
                    elementsWhichDoNotHaveUnitWeightOrMaterial.Add(new Tuple<ElementId, Element, GravityPointMissinCommponent>(null, e, GravityPointMissinCommponent.NoSolids));
                }
            }
        }

        /// <summary>
        /// Mass-weighted mean of solid centroids, taken relative to the origin: x = Σ(mᵢ·(xᵢ −
        /// originX)) / M, and likewise for y and z. For example, 10 kg at x = 0 and 30 kg at x = 4
        /// with a zero origin give (0 + 120) / 40 = 3. The divisor is the running total from the
        /// mass step and must equal the sum of the listed masses, so both lists have to be filled
        /// in the same pass. Callers only reach this when that total is above zero.
        /// </summary>
        private void CalculateXYZForSolidFromLocationPoint(XYZ origintLocation, double entireElementMassKG, List<Tuple<double, XYZ>> solidsMassAndCenter, out double x, out double y, out double z)
        {
            double xSum = 0;
            foreach (Tuple<double, XYZ> solidMassCenter in solidsMassAndCenter)
            {
                // Coordinates are relative to the origin; with a zero origin each term is just
                // mass times X.
                xSum += solidMassCenter.Item1 * (solidMassCenter.Item2.X - origintLocation.X);
            }
            // Divides by the total mass that was passed in, so that total has to equal the sum of
            // the listed masses.
            x = xSum / entireElementMassKG;

            double ySum = 0;
            foreach (Tuple<double, XYZ> solidMassCenter in solidsMassAndCenter)
            {
                ySum += solidMassCenter.Item1 * (solidMassCenter.Item2.Y - origintLocation.Y);
            }
            y = ySum / entireElementMassKG;

            double zSum = 0;
            foreach (Tuple<double, XYZ> solidMassCenter in solidsMassAndCenter)
            {
                zSum += solidMassCenter.Item1 * (solidMassCenter.Item2.Z - origintLocation.Z);
            }
            z = zSum / entireElementMassKG;
        }

        /// <summary>
        /// Takes the first face whose material has a usable density and treats the whole solid as
        /// that material: mass = density × volume (m³), added to the running total. The loop stops
        /// at the first success, so faces with other materials on the same solid are ignored. A
        /// face that fails leaves the last reason in solidMissingComponent. Material is only
        /// recorded when nothing more specific has been set, so an earlier UnitWeight or
        /// UnitWeightIsZero reason is kept. On success the reason is reset to None.
        /// </summary>
        private void CalculateMassForSolidFromFirstFaceAndItsMass(ref double entireElementMassKG, Solid s, ref bool massCalculated, ref double massKG, ref GravityPointMissinCommponent solidMissingComponent, Element e )
        {
            // All faces of the solid; with none at all, the solid is marked as missing material at
            // the end.
            List<Face> faces = FaceUtils.GetFacesAll(s);
            if (faces != null && faces.Count > 0)
            {
                foreach (Face f in faces)
                {
                    try
                    {
                        // Faces without a material id count as missing material unless a more
                        // specific reason is already set.
                        if (f.MaterialElementId != null)
                        {
                            // Resolves the face's material element in the element's own document.
                            Element material = CollectorUtils.GetElement(e.Document, f.MaterialElementId);
                            if (material != null)
                            {
                                bool isPhysacialAsset = false;
                                bool isAssetPhysical = false;
                                //check id material.StructuralAssetId is valid...
                                Parameter densityParameter = GetDensityParameterForMaterial(e.Document, material as Material);
                                // A structural-asset density at or below 0.0001 counts as absent,
                                // and the code falls back to the unit weight. The two flags record
                                // which source was used, because each needs a different unit
                                // conversion below. A value of exactly 0.0001 matches neither
                                // branch: the parameter is kept, but neither flag is set, so no
                                // conversion is applied.
                                if (densityParameter != null && densityParameter.AsDouble() < 0.0001)
                                {
                                    densityParameter = null;
                                }
                                else if (densityParameter != null && densityParameter.AsDouble() > 0.0001)
                                {
                                    isPhysacialAsset = true;
                                }
                                if (densityParameter == null)
                                {
                                    //structural asset does not give a density, use the material unit weight...
                                    densityParameter = material.GetParameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM_UNIT_WEIGHT);
                                    isAssetPhysical = true;
                                }

                                if (densityParameter != null)
                                {
                                    double materialDensityKGPerCubicM = densityParameter.AsDouble();
                                    if (isPhysacialAsset)
                                    {
                                        // The asset density is converted from internal units into
                                        // kilograms per cubic metre.
                                        materialDensityKGPerCubicM = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER, materialDensityKGPerCubicM);
                                    }
                                    else if (isAssetPhysical)
                                    {
                                        //kN/m3
                                        materialDensityKGPerCubicM = MyUnit.CovertFromAPI(DisplayUnitType.DUT_KILONEWTONS_PER_CUBIC_METER, materialDensityKGPerCubicM);
                                        // The unit-weight parameter is a weight per volume (kN/m³),
                                        // not a mass density. Dividing by 0.01 is how the code
                                        // turns it into the kg/m³ figure used below. Changing this
                                        // factor scales every mass and weight derived from
                                        // unit-weight materials, but it does not move the centre
                                        // of gravity as long as all solids come from the same
                                        // branch.
                                        materialDensityKGPerCubicM = materialDensityKGPerCubicM / 0.01;
                                    }
                                    // A density near zero would produce a zero-mass solid and
                                    // later a division by a zero total. The face is flagged
                                    // instead, and the next face gets its chance.
                                    if (materialDensityKGPerCubicM < 0.00001)
                                    {
                                        solidMissingComponent = GravityPointMissinCommponent.UnitWeightIsZero;
                                        continue;
                                    }
                                    //calculate gravity center for solid...
                                    massKG = materialDensityKGPerCubicM * MyUnit.CovertFromAPI(DisplayUnitType.DUT_CUBIC_METERS, s.Volume);
                                    entireElementMassKG += massKG;
                                    massCalculated = true;
                                    solidMissingComponent = GravityPointMissinCommponent.None;
                                    break;
                                }
                                else
                                {
                                    // Neither a density nor a unit weight was found, so the reason
                                    // becomes UnitWeight, overriding an earlier Material reason.
                                    solidMissingComponent = GravityPointMissinCommponent.UnitWeight;
                                }
                            }
                            else
                            {
                                // A missing material element is recorded only if no other reason
                                // was set.
                                if (solidMissingComponent == GravityPointMissinCommponent.None)
                                {
                                    solidMissingComponent = GravityPointMissinCommponent.Material;
                                }
                            }
                        }
                        else
                        {
                            if (solidMissingComponent == GravityPointMissinCommponent.None)
                            {
                                solidMissingComponent = GravityPointMissinCommponent.Material;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // A solid without faces is treated as missing material.
                solidMissingComponent = GravityPointMissinCommponent.Material;
            }
        }

        /// <summary>
        /// Returns the structural asset's density parameter, or null when the material has no valid
        /// asset, its asset is not a property set, or anything throws, for example when the
        /// material passed in is null.
        /// </summary>
        public static Parameter GetDensityParameterForMaterial(Document document, Material layerMaterial)
        {
            Parameter densityParameter = null;
            try
            {
                //check id material.StructuralAssetId is valid...
                ElementId structuralAssetId = layerMaterial.StructuralAssetId;
                // An invalid or missing asset id leaves the result null, which tells the caller to
                // fall back to the unit weight.
                if (structuralAssetId != null && structuralAssetId != ElementId.InvalidElementId)
                {
                    Element assetElement = CollectorUtils.GetElement(document, structuralAssetId);
                    if (assetElement != null)
                    {
                        if (assetElement is PropertySetElement)
                        {
                            densityParameter = (assetElement as PropertySetElement).GetParameter(BuiltInParameter.STRUCTURAL_ASSET_PARAM_DENSITY);
                        }
                    }
                }
            }
            catch
            {
            }
            return densityParameter;
        }

        /// <summary>
        /// Computes the total mass of an assembly and writes per-member and assembly mass
        /// parameters. It can also place a marker at the assembly's centre and hide it in the given
        /// views. Marker instances of the gravity-centre families already in the assembly, or in
        /// assemblyMembers, are deleted first, so that repeated runs neither count nor duplicate
        /// them. Returns the assembly weight, or 0 on any failure.
        /// </summary>
        public static double CalculateAssemblyMass(AssemblyInstance assembly, Element mainElement, ref List<Element> assemblyMembers, Autodesk.Revit.UI.UIApplication uiApp, out Tuple<AssemblyInstance, List<Tuple<ElementId, Element, GravityPointMissinCommponent>>> result, List<Autodesk.Revit.DB.View> allNotFrontViews, bool createGravityPoint, string elementMassParameterName = "Element Mass", string assemblyMassParameterName = "Assembly Mass")
        {
            result = null;
            try
            {
                // The library folder is resolved for the document's unit system through the
                // library helper.
                string libraryLocation = LibraryUtilities.GetLibraryLocation(uiApp.ActiveUIDocument.Document.DisplayUnitSystem, ConfigAppDomain.GetComponentLibaryPathToMetricOrImperial(), true);
                // A fresh manager in single-point mode starts with an empty visited-parent list,
                // so the assembly's members are always returned.
                GravityPointManager manager = new GravityPointManager(uiApp, "", true, libraryLocation);

                ElementId parentId = null;
                Element parentElement = null;
                // Resolves the assembly's cleaned member list and sets parentId and parentElement
                // to the assembly.
                List<Element> mainElementAssemblyElements = manager.GetAllAssemblyElements(assembly, ref parentId, ref parentElement);

                try
                {
                    //filter assemblyMembers to remove gravity points
                    List<Element> gravityPoints2 = new List<Element>();
                    List<int> indexesToRemove = new List<int>();
                    int count = -1;
                    // count follows the loop position so a failed Document access can be recorded
                    // by index.
                    foreach (Element x in assemblyMembers)
                    {
                        count++;
                        try
                        {
                            // Accessing Document on a deleted element throws. The catch records
                            // its index so that it can be removed from the list.
                            Document doc = x.Document;
                        }
                        catch
                        {
                            indexesToRemove.Add(count);
                        }
                        try
                        {
                            if (x is FamilyInstance)
                            {
                                // Markers are recognized by the exact family name, metric or
                                // imperial.
                                if ((x as FamilyInstance).Symbol.Family.Name == "I_Gravity_Center" || (x as FamilyInstance).Symbol.Family.Name == "M_Gravity_Center")
                                {
                                    gravityPoints2.Add(x);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Only the first invalid index is removed. Removing by index shifts later
                    // positions, so any further entries would not line up.
                    if (indexesToRemove.Count > 0)
                    {
                        assemblyMembers.RemoveAt(indexesToRemove[0]);
                    }

                    // Existing markers are removed from the caller's member list by id, then both
                    // marker sets are deleted from the document.
                    assemblyMembers.RemoveAll(x => gravityPoints2.Any(y => y.Id == x.Id));
                    // Markers are also taken out of the assembly's own member list so they add no
                    // mass.
                    List<Element> gravityPoints = mainElementAssemblyElements.FindAll(x => (x is FamilyInstance) && ((x as FamilyInstance).Symbol.Family.Name == "I_Gravity_Center" || (x as FamilyInstance).Symbol.Family.Name == "M_Gravity_Center"));
                    mainElementAssemblyElements.RemoveAll(x => gravityPoints.Any(y => y.Id == x.Id));
                    NordeMex.ElementUtils.DocumentUtils.DeleteElements(gravityPoints, uiApp.ActiveUIDocument.Document);
                    NordeMex.ElementUtils.DocumentUtils.DeleteElements(gravityPoints2, uiApp.ActiveUIDocument.Document);
                }
                catch
                {
                }

                // Every member maps to the assembly id, so problem rows show the assembly in the
                // parent column.
                manager.AddToParentElementDictionay(mainElementAssemblyElements, parentId);
                if (mainElementAssemblyElements != null && mainElementAssemblyElements.Count > 0)
                {
                    XYZ gravityPoint = null;
                    //create one gravity point for all elements...
                    double mass = 0;
                    XYZ originLocation = XYZ.Zero;
                    List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterial = new List<Tuple<ElementId, Element, GravityPointMissinCommponent>>();
                    // The result tuple holds the same problem list object, so entries added by the
                    // computation below appear in it.
                    result = new Tuple<AssemblyInstance, List<Tuple<ElementId, Element, GravityPointMissinCommponent>>>(assembly, elementsWhichDoNotHaveUnitWeightOrMaterial);
                    // Combined centre and total mass of the whole assembly; any member problem
                    // leaves the point null.
                    manager.ComputeOneGravityPointForAllElements(mainElementAssemblyElements, ref gravityPoint, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterial, ref mass);
                    foreach (Element g in mainElementAssemblyElements)
                    {
                        XYZ gravityPointElement = null;
                        double massElement = 0;
                        // A fresh manager is used for each member so that each mass is computed
                        // independently of the assembly's parent map and visited parents.
                        GravityPointManager test = new GravityPointManager(uiApp, "", true, "");
                        List<Tuple<ElementId, Element, GravityPointMissinCommponent>> elementsWhichDoNotHaveUnitWeightOrMaterialElement = new List<Tuple<ElementId, Element, GravityPointMissinCommponent>>();
                        // A member that cannot be weighed gets a mass of 0, which is still written
                        // below.
                        test.ComputeOneGravityPointForAllElements(new List<Element>() { g }, ref gravityPointElement, originLocation, ref elementsWhichDoNotHaveUnitWeightOrMaterialElement, ref massElement);
                        ElementsPointDouble gd1 = new ElementsPointDouble(gravityPointElement, new List<Element>() { g }, massElement);
                        // Writes the member's mass to the named mass parameter; the weight name
                        // passed is empty.
                        test.SetWeightParameter(g, gd1.GetWeight(), gd1.Value, "", elementMassParameterName);
                    }
                    // Without a combined point, neither a marker nor the assembly mass is written,
                    // yet the member masses above have already been written, and the method
                    // returns 0.
                    if (gravityPoint != null)
                    {
                        ElementsPointDouble gd = new ElementsPointDouble(gravityPoint, new List<Element>() { parentElement }, mass);

                        #region Gravity
                        if (createGravityPoint)
                        {
                            // A separate manager loads the marker family from the configured
                            // library path before placing the marker.
                            GravityPointManager test = new GravityPointManager(uiApp, "", true, ConfigAppDomain.GetComponentLibaryPathToMetricOrImperial());
                            test.SelectedElements = new List<Element>() { assembly };
                            if (test.CheckIfAnyGenericFamilyIsAvailableForInsertionAsGravityPoint())
                            {
                                test.FillAllDocumentsInformation();
                                FamilyInstance gravityPoint2 = test.InsertGravityPointFromPointAndDouble(gd);
                                if (gravityPoint2 != null)
                                {
                                    // The marker becomes an assembly member, which is why later
                                    // runs find and delete it first.
                                    AssemblyUtils.AddMember(ref assembly, gravityPoint2);
                                    try
                                    {
                                        // Hides the marker in each view passed in; a failure stops
                                        // the remaining hides.
                                        allNotFrontViews.ForEach(x =>
                                        {
                                            NordeMex.ElementUtils.ViewUtils.HideElement(x, gravityPoint2);
                                        });
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        #endregion
                        // The assembly's mass is written to the named assembly parameter.
                        manager.SetWeightParameter(assembly, gd.GetWeight(), gd.Value, "", assemblyMassParameterName);
                        // Returns the weight computed from the entry, not the mass in kilograms.
                        return gd.GetWeight();
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns a centroid only for elements that have exactly one solid with area, volume and
        /// edges. Geometric centre only, with no mass weighting. Other elements are explained in
        /// logMessage, one line each. An element whose solid list is null is logged as having no
        /// solids.
        /// </summary>
        public static Dictionary<Element, XYZ> GetLocationPointForGravityCenter(List<Element> elements, ref string logMessage)
        {
            try
            {
                Dictionary<Element, XYZ> results = new Dictionary<Element, XYZ>();
                foreach (Element element in elements)
                {
                    List<Solid> solids = SolidUtilities.GetSolids(element);
                    List<Solid> solidsAways = new List<Solid>();
                    // A null solid list iterates nothing, which still allows the check below to
                    // log it as having no solids.
                    foreach (Solid s in solids ?? new List<Solid>())
                    {
                        try
                        {
                            // A usable solid needs positive area and volume and at least one edge.
                            if (s != null && s.SurfaceArea > 0 && s.Volume > 0 && s.Edges != null && s.Edges.Size > 0)
                            {
                                solidsAways.Add(s);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // More than one usable solid, or none in a non-null list, both fall through to
                    // the solid-count message.
                    if (solidsAways != null && solidsAways.Count == 1)
                    {
                        try
                        {
                            XYZ solidCenter = solidsAways[0].ComputeCentroid();
                            if (solidCenter != null)
                            {
                                // An element listed twice keeps its first centroid.
                                if (!results.ContainsKey(element))
                                {
                                    results.Add(element, solidCenter);
                                }
                            }
                            else
                            {
                                logMessage += " - " + string.Format(Tallenex.Mui.Localization.GetString("messageGravityCenterNotCalculated"), element.Id.IntegerValue.ToString(), element.Name) + ";\n";
                            }
                        }
                        catch (Exception ex)
                        {
                            logMessage += " - " + string.Format(Tallenex.Mui.Localization.GetString("messageErrorWhileCalculatingGravityCenter"), element.Id.IntegerValue.ToString(), element.Name, ex.Message) + ";\n";
                        }
                    }
                    else if (solids == null)
                    {
                        logMessage += " - " + string.Format(Tallenex.Mui.Localization.GetString("messageElementWithoutSolids"), element.Id.IntegerValue.ToString(), element.Name) + ";\n";
                    }
                    else
                    {
                        // Used both for several usable solids and for a non-null list with none.
                        logMessage += " - " + string.Format(Tallenex.Mui.Localization.GetString("messageElementSolidCountToBig"), element.Id.IntegerValue.ToString(), element.Name) + ";\n";
                    }
                }
                return results;
            }
            catch (Exception e)
            {
                // Any exception shows an error box and returns null, discarding results gathered
                // so far.
                System.Windows.Forms.MessageBox.Show(e.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }
        #endregion Code
    }
}
