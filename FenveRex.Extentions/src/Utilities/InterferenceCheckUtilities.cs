/*
 * Finds Revit elements that physically overlap chosen elements, using the room or space around
 * each chosen element to narrow the candidates, and hands the results to a grid form. A typical
 * caller runs InitializeInterferenceCheck to build the working list, InvokeInterferenceCheck to
 * fill a dictionary mapping each element to its overlapping elements,
 * EliminateRedundantInterferenceElements to drop entries with identical element sets, and
 * ShowInterferenceCheckData to load the form. The actual per-element checks are delegated to a
 * replaceable run manager, and the space-based selection to a replaceable fill manager. After the
 * form is loaded, an Idling handler shows it, runs queued form actions and tears everything down
 * once the form is hidden, while a registered updater calls back to rerun the check on the
 * elements listed in the grid.
 */
namespace FenveRex.Extentions.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using System.Windows.Forms;

    using Autodesk.Revit.DB;

    using Autodesk.Revit.DB.Architecture;

    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Events;
    using Autodesk.Revit.UI.Selection;

    using NordeMex.DebugUtilities;
    using NordeMex.ElementUtils;

    using Tallenex.Mui;

    using Tallenex.Gui.Forms;
    using FenveRex.Extentions.Common.Controls;
    using FenveRex.UnitUtilities;
    using static NordeMex.ElementUtils.SelectionFilter;
    using FamilyInstanceFilter = NordeMex.ElementUtils.SelectionFilter.FamilyInstanceFilter;
    using NordeMex.ElementExtentions;
    using NordeMex.Geometry;
    using FenveRex.Extentions.Common.Controls.Modify2;
    using FenveRex.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods;
    using FenveRex.Extentions.Utilities.TrigerUpdater;
    using FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun;
    using FenveRex.Extentions.Utilities.InterferenceCheck;
    using FenveRex.Extentions.Utilities.InterferenceCheck.Enums;
    using Autodesk.Revit.DB.Mechanical;

    /// <summary>
    /// Holds the state of one interference check run: the working element list, the
    /// element-to-space maps, the result dictionary and the form that displays it. The public
    /// fields are meant to be set by the caller before InitializeInterferenceCheck or
    /// InvokeInterferenceCheck, and they change how those methods behave.
    /// </summary>
    public class InterferenceCheckUtilities
    {

        /// <summary>
        /// Application handle used for the active document, the current selection, prompts and the
        /// add-in id. Every document access in this class goes through it.
        /// </summary>
        private UIApplication _uiApp;

        /// <summary>
        /// Working list of elements to check. It may hold any Element that passed the selection
        /// filter, not only family instances. InitializeInterferenceCheck replaces it, the
        /// extraction helpers append to it, and the fill manager may rebuild it through a ref
        /// parameter.
        /// </summary>
        private List<Element> _selectedFamilyInstances;

        public List<Element> GetSelectedFamilyInstance
        {
            get
            {
                return _selectedFamilyInstances;

            }
        }

        /// <summary>
        /// Status-bar prompt shown while the user picks an element. Because it is public, a caller
        /// can replace it before InitializeInterferenceCheck.
        /// </summary>
        public string statusPrompt = Localization.GetString("messagePleaseSelectElementInSpace");

        /// <summary>
        /// When true, the category list used in space mode is rebuilt from the selected elements on
        /// every run. When false, a caller-supplied spatialElementCategories list is kept unless it
        /// is null or empty.
        /// </summary>
        public bool ForSearchInSpatialElementUseSelectedElementsCategories = true;

        /// <summary>
        /// Maps an int key to a spatial element id. FillSpaceElementsDictionary reads only the
        /// values, and treats each one as the id of a room or space. In space mode the fill manager
        /// fills this map by ref. InvokeInterferenceCheck enumerates it, so it must not be null
        /// before that call.
        /// </summary>
        public Dictionary<int, int> elementSpaceDictionary;

        /// <summary>
        /// Cache mapping a spatial element id to the ids of the non-type, view-independent elements
        /// whose bounding boxes intersect that spatial element's bounding box. It persists across
        /// calls and is passed to the run manager together with elementSpaceDictionary.
        /// </summary>
        public Dictionary<int, List<ElementId>> spaceElementsDictionary;

        /// <summary>
        /// Result map from a checked element to the elements found overlapping it. Keys are Element
        /// object references, and an element with no hits gets no entry.
        /// </summary>
        private Dictionary<Element, List<Element>> _elementIntersectionDictionary;

        public Dictionary<Element, List<Element>> GetElementIntersectionDictionary
        {
            get { return _elementIntersectionDictionary; }
        }

        /// <summary>
        /// One-shot flag read by the Idling handler. True means the form has just been loaded and
        /// must be shown. False while the form is hidden means the form has been closed and the
        /// handler must tear down.
        /// </summary>
        private bool CanShowForm = false;

        /// <summary>
        /// Keeps the application object the Idling handler was attached to, so the handler can
        /// detach itself from the same object.
        /// </summary>
        private UIApplication revitApp;

        /// <summary>
        /// Write-only counterpart of GetSelectedFamilyInstance. CallbackfRefresh uses it to seed a
        /// fresh instance without going through the selection prompt.
        /// </summary>
        public List<Element> SetSelectedFamilyInstance
        {
            set
            {
                _selectedFamilyInstances = value;
            }
        }

        /// <summary>
        /// Distinct category ids of the selected elements found inside spatial elements. It is
        /// created together with spatialCategoryElements on first use.
        /// </summary>
        public List<int> spatialElementCategories;

        /// <summary>
        /// Nested map from spatial element id to category id to the selected elements of that
        /// category in that space. For example, two lights and a sprinkler in space 101 give {101:
        /// {lightCategory: [L1, L2], sprinklerCategory: [S1]}}.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<Element>>> spatialCategoryElements;

        private MODIFY2_TEST modifyForm = null;

        /// <summary>
        /// Performs the per-element checks. InitializeInterferenceCheck installs a
        /// FamilyInstnaceInterferenceRun when the caller supplies none, and the form receives the
        /// same object.
        /// </summary>
        public I_InterferenceRun InterferenceRunManager;

        /// <summary>
        /// Minimum horizontal radius for sprinkler-style checks, built from 500 millimetres through
        /// MyUnit.CovertToAPI. InvokeInterferenceCheck overwrites it when the document displays
        /// metric units.
        /// </summary>
        public double DefaultRadius = MyUnit.CovertToAPI(500, DisplayUnitType.DUT_MILLIMETERS);

        /// <summary>
        /// Extra category ids that are routed to the sprinkler-style check. When it is null, only
        /// elements of the built-in sprinkler category take that route.
        /// </summary>
        public List<int> categoryIds = null;

        public SolidProfileShape Shape;

        /// <summary>
        /// Passed unchanged to the fill manager during space-mode extraction.
        /// </summary>
        public bool searchOnlyForElementsWithSameType = false;

        /// <summary>
        /// Expands the selected elements into the full element list in space mode, filling
        /// _selectedFamilyInstances and elementSpaceDictionary by ref.
        /// </summary>
        public I_InterferenceElementFillManager fillManager;

        /// <summary>
        /// Stores only the application handle. The managers, the maps and the element list stay
        /// null until InitializeInterferenceCheck or the caller sets them.
        /// </summary>
        public InterferenceCheckUtilities(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        /// <summary>
        /// Installs the defaults for any null filter or manager, then builds the working list from
        /// the current Revit selection. If nothing qualifies, it prompts for one element until the
        /// user picks an element that lies in a room or space, cancels, or declines to retry.
        /// canceled ends true only when the prompt itself was cancelled. Declining the retry dialog
        /// leaves it false with an empty list. useSelectionBySpace chooses between keeping only
        /// selected elements that have a room or space, and expanding the selection to the contents
        /// of their spaces.
        /// </summary>
        public void InitializeInterferenceCheck(ref bool canceled, ISelectionFilter filter=null, bool useSelectionBySpace = false, I_InterferenceElementFillManager selectedElementFillManager=null, I_InterferenceRun interferenceRunManager=null)
        {
            // Without a caller filter, only family instances can be picked or extracted.
            if (filter==null)
            {
                filter = new FamilyInstanceFilter();
            }

            if (selectedElementFillManager == null)
            {
                fillManager = new StandartInterferenceElementFillManager();
            }
            else
            {
                fillManager = selectedElementFillManager;
            }

            if (interferenceRunManager == null) {
                InterferenceRunManager = new FamilyInstnaceInterferenceRun();
            }
            else
            {
                InterferenceRunManager = interferenceRunManager;

            }

            // Each call starts from an empty list, so any earlier selection list is discarded.
            canceled = false;
            _selectedFamilyInstances = new List<Element>();
            // A pre-selection in the document is used first, and the prompt loop below runs only
            // if none of it qualified.
            if (_uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                if (!useSelectionBySpace) {
                    ExtractSelectedElementsWhichHasRoomSpace(filter);
                }
                else {
                    ExtractSelectedElementsInRoomSpace(filter, searchOnlyForElementsWithSameType);
                    
                }

            }
            // Loops only while no element qualifies. Every exit path below ends the loop with a
            // break, except a null pick without cancellation and an OK on the retry dialog.
            while (_selectedFamilyInstances.Count == 0)
            {
                // Reset before each prompt so a value from an earlier pass does not end the loop
                // by mistake.
                canceled = false;
                Element selectedElement = SelectionUtils.PromptUserToSelectInModel(_uiApp, ObjectType.Element, filter, statusPrompt, ref canceled);


                if (selectedElement != null)
                {
                    // Room or space membership is the entry condition for both modes, because
                    // later checks take their candidate box from the spatial element.
                    Autodesk.Revit.DB.Mechanical.Space selectedSpace = selectedElement.GetSpace();
                    Autodesk.Revit.DB.Architecture.Room selectedRoom = selectedElement.GetRoom();


                    if (selectedSpace != null || selectedRoom != null)
                    {
                        // Adds the pick to the document selection because both extraction helpers
                        // read the selection, not the picked element. Any earlier selected
                        // elements are examined again along with it.
                        _uiApp.ActiveUIDocument.Selection.Elements.Add(selectedElement);
                        if  (_uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
                        {
                            if (!useSelectionBySpace)
                            {
                                ExtractSelectedElementsWhichHasRoomSpace(filter);
                                break;
                            }
                            else
                            {
                                ExtractSelectedElementsInRoomSpace(filter, searchOnlyForElementsWithSameType);
                                break;
                            }
                        }
                        // Leaves after one qualifying pick even if extraction produced nothing,
                        // for example when the filter rejected every selected element.
                        break;
                    }
                    else
                    {
                        // OK returns to the prompt. Cancel leaves the loop with an empty list
                        // while canceled stays false.
                        if (
                            MessageBox.Show(
                                Localization.GetString("messageSpaceRoomNotFoundForInterference"),
                                Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Information) == DialogResult.OK)
                        {
                            continue;
                        }
                        else
                        {
                            break;

                        }
                    }
                }
                else
                {
                    // A null pick that was not a cancellation simply prompts again.
                    if (canceled)
                    {
                        break;
                    }
                }
            }
        }




        /// <summary>
        /// Checks each working element through InterferenceRunManager and rebuilds
        /// _elementIntersectionDictionary. Elements of a category in categoryIds, or of the
        /// built-in sprinkler category, get the radius-based sprinkler check, and every other
        /// element gets the generic check. Space-to-element candidates are cached first by
        /// FillSpaceElementsDictionary and passed along with the element-space map. Nothing runs,
        /// and the previous result dictionary stays, when the list is null or empty.
        /// </summary>
        public void InvokeInterferenceCheck()
        {
            if (_selectedFamilyInstances != null && _selectedFamilyInstances.Count > 0)
            {
                try
                {
                    // In metric documents DefaultRadius is replaced by a fixed value before the
                    // run. Any failure while reading the unit system is ignored, so the current
                    // radius stays.
                    if (_uiApp != null && _uiApp.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.METRIC)
                    {
                        DefaultRadius = 2;
                    }
                }
                catch
                {
                }

                Progress.Show(Localization.GetString("commandInterferenceCheck"), true);
                // A fresh dictionary on each run, so results of an earlier call are discarded.
                _elementIntersectionDictionary = new Dictionary<Element, List<Element>>();
                // Drives the progress text. For the third of ten elements it reads "3/10 <name> ID
                // : <id>".
                int counter = 1;
                // Must run before the loop so that spaceElementsDictionary holds the candidate ids
                // for every space referenced in elementSpaceDictionary.
                FillSpaceElementsDictionary();
                foreach (var element in _selectedFamilyInstances)
                {
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        Progress.SetStatus(counter + "/" + _selectedFamilyInstances.Count + " " + element.Name+" ID : "+element.Id.IntegerValue);
                        List<Element> publicNeighborElements = null;


                        // Caller-supplied categoryIds are tested first. The second branch catches
                        // built-in sprinklers when categoryIds is null or does not list them.
                        if (IsSprinklerCategory(element))
                        {
                            InterferenceRunManager.RunInterferenceCheckForSelectedSprinkler(element, ref publicNeighborElements, DefaultRadius, elementSpaceDictionary, spaceElementsDictionary);
                        }
                        else if (element.Category.Id.IntegerValue==(int)BuiltInCategory.OST_Sprinklers)
                        {
                            InterferenceRunManager.RunInterferenceCheckForSelectedSprinkler(element, ref publicNeighborElements, DefaultRadius, elementSpaceDictionary, spaceElementsDictionary);

                        }
                        else
                        {
                            InterferenceRunManager.RunInterferenceCheckForElement(element, ref publicNeighborElements, elementSpaceDictionary, spaceElementsDictionary);
                        }



                        // Only elements with at least one overlap get an entry, so an empty
                        // dictionary means no interference was found.
                        if (publicNeighborElements != null && publicNeighborElements.Count > 0)
                        {
                            _elementIntersectionDictionary.Add(element, publicNeighborElements);
                        }
                    }
                    // Incremented for skipped elements too, so the progress count stays aligned
                    // with the list position.
                    counter++;
                }

                Progress.Hide(true);
            }
        }

        /// <summary>
        /// Linear search of categoryIds for the element's category id. A null list gives false. Any
        /// exception, such as a missing category, is written to the debug log and also gives false.
        /// </summary>
        private bool IsSprinklerCategory(Element element)
        {
            try
            {
                if (categoryIds == null)
                {
                    return false;
                }

                int categoryId = element.Category.Id.IntegerValue;
                foreach (int id in categoryIds)
                {
                    if (id == categoryId)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IsSprinklerCategory(Element element)  ", ex);
            }

            return false;
        }


        /// <summary>
        /// For each spatial element id in elementSpaceDictionary that is not yet cached, loads the
        /// element, takes its model bounding box, and caches the ids of everything whose box
        /// intersects it. Existing entries are never refreshed. An id that fails to load, is not a
        /// SpatialElement, has no box or yields no ids gets no entry, and is retried on the next
        /// call.
        /// </summary>
        private void FillSpaceElementsDictionary()
        {
            // Created only when null, so cached entries from earlier runs and from the caller are
            // kept.
            if (spaceElementsDictionary == null)
            {
                spaceElementsDictionary = new Dictionary<int, List<ElementId>>();
            }

            foreach (var pair in elementSpaceDictionary)
            {

                if (!spaceElementsDictionary.ContainsKey(pair.Value))
                {
                    #region  Bolt Kaldir
                    try
                    {
                        // The as-cast yields null for any element that is not a room, space or
                        // other SpatialElement, and that id is skipped.
                        SpatialElement space = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, pair.Value) as SpatialElement;

                        if (space != null)
                        {
                            // Passing null asks for the model-space box rather than a box tied to
                            // a view.
                            BoundingBoxXYZ spaceBox = space.get_BoundingBox(null);
                            if (spaceBox != null)
                            {
                                // The box is axis-aligned, so the candidate set can include
                                // elements near the room that lie outside its actual boundary. The
                                // later solid checks narrow it down.
                                Outline outline = new Outline(spaceBox.Min, spaceBox.Max);
                                if (outline != null)
                                {
                                    BoundingBoxIntersectsFilter boundingFilter = new BoundingBoxIntersectsFilter(outline);

                                    if (boundingFilter != null)
                                    {

                                        FilteredElementCollector collector = new FilteredElementCollector(_uiApp.ActiveUIDocument.Document);
                                        // Excludes element types and view-owned elements such as
                                        // annotations, leaving only model instances as candidates.
                                        ICollection<ElementId> collectedIdss = collector.WherePasses(boundingFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();

                                        if (collectedIdss != null && collectedIdss.Count > 0)
                                        {
                                            spaceElementsDictionary.Add(pair.Value, collectedIdss.ToList());
                                        }

                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    #endregion

                }
            }
        }

       

        /// <summary>
        /// Removes result entries whose element sets match another entry's. Each entry is turned
        /// into a sorted id list of its key plus its overlapping elements, and it is compared with
        /// every other entry. For example, A-&gt;[B] and B-&gt;[A] both give [A,B]: when A is
        /// processed, B is marked, and B is then skipped, so A's entry survives. With
        /// onlyOneWithAnother (the default), only two-element sets are compared, and larger groups
        /// are kept. Otherwise, sets of any size that match exactly are merged into the entry
        /// enumerated first.
        /// </summary>
        public void EliminateRedundantInterferenceElements(bool onlyOneWithAnother=true)
        {
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                // Removals are collected and applied after the loops, because removing from a
                // Dictionary while enumerating it throws.
                HashSet<Element> elementsWillBeRemoved = new HashSet<Element>();
                foreach (var pair in _elementIntersectionDictionary)
                {

                    
                    try
                    {
                        // Skipping keys that are already marked stops a removed entry from also
                        // removing the entry that marked it, which would delete both sides of a
                        // pair.
                        if (pair.Key.Id != null && !elementsWillBeRemoved.Contains(pair.Key) && pair.Value != null)
                        {
                            List<int> firstPairIds = new List<int>();
                            firstPairIds.Add(pair.Key.Id.IntegerValue);
                            foreach (var element in pair.Value)
                            {
                                firstPairIds.Add(element.Id.IntegerValue);

                            }

                            if (firstPairIds != null && firstPairIds.Count > 0)
                            {
                                // Sorting makes the comparison independent of key position and
                                // neighbour order: [A,B] and [B,A] compare equal.
                                firstPairIds = firstPairIds.OrderBy(k => k).ToList();
                                foreach (var innerPair in _elementIntersectionDictionary)
                                {
                                    try
                                    {
                                        // Self-comparison is skipped by integer id rather than by
                                        // reference, so two Element objects for the same id count
                                        // as the same entry.
                                        if (innerPair.Key.Id != null && innerPair.Key.Id.IntegerValue != pair.Key.Id.IntegerValue && innerPair.Value != null)
                                        {
                                            List<int> secondcePair = new List<int>();
                                            secondcePair.Add(innerPair.Key.Id.IntegerValue);
                                            foreach (var element in innerPair.Value)
                                            {
                                                secondcePair.Add(element.Id.IntegerValue);
                                            }

                                            if (secondcePair != null && secondcePair.Count > 0)
                                            {
                                                secondcePair = secondcePair.OrderBy(k => k).ToList();
                                                if (!onlyOneWithAnother)
                                                {
                                                    if (firstPairIds.SequenceEqual(secondcePair))
                                                    {
                                                        if (!elementsWillBeRemoved.Contains(innerPair.Key))
                                                        {
                                                            elementsWillBeRemoved.Add(innerPair.Key);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A count of two means a key with exactly one
                                                    // overlapping element, which is the only case
                                                    // compared in this mode.
                                                    if (firstPairIds.Count == 2 && secondcePair.Count == 2)
                                                    {
                                                        if (firstPairIds.SequenceEqual(secondcePair))
                                                        {
                                                            if (!elementsWillBeRemoved.Contains(innerPair.Key))
                                                            {
                                                                elementsWillBeRemoved.Add(innerPair.Key);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }


                // Applied only after enumeration has finished, for the reason given at the
                // collection step.
                if (elementsWillBeRemoved != null && elementsWillBeRemoved.Count > 0)
                {
                    foreach (var element in elementsWillBeRemoved)
                    {
                        if (_elementIntersectionDictionary.ContainsKey(element))
                        {
                            _elementIntersectionDictionary.Remove(element);
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// When there are results, configures a new MODIFY2_TEST form, attaches the Idling handler,
        /// loads the results through the form's ShowDialog overload, and sets CanShowForm so that
        /// the handler shows the form on a later idle event. Without results it shows only a "no
        /// interference" message, and neither the handler nor the updater is attached.
        /// createTransaction wraps the form setup and loading in one transaction, which is
        /// committed after ShowDialog returns.
        /// </summary>
        public void ShowInterferenceCheckData(bool createTransaction = false)
          {
            if (_elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0 && _uiApp != null)
            {
                Transaction transaction = null;
                if (createTransaction)
                {
                    transaction = new Transaction(_uiApp.ActiveUIDocument.Document);
                    transaction.Start(Localization.GetString("commandInterferenceCheck"));
                }

                // A new form on each call. The field is overwritten, and the Idling handler acts
                // on this latest instance.
                modifyForm = new MODIFY2_TEST(true);

                try
                {
                    modifyForm.elementBrowser.IncludeSharedParametersCreationMenuItem = false;
                    modifyForm.elementBrowser.IncludeCalculateValue = false;
                }
                catch
                {
                }
                // Fixed to false, so the pick-categories button is always disabled in this form.
                bool usePickCategories = false;
                modifyForm.Text = Localization.GetString("commandInterferenceCheck");
                modifyForm.Name = "InterferenceCheckForm";
                if (!usePickCategories)
                {
                    modifyForm.DissablePickCategoriesButton(true);
                }
                // The handler is attached before the form is loaded, and it removes itself once
                // the form is hidden with CanShowForm false.
                revitApp = _uiApp;
                revitApp.Idling += revitApp_Idling;

                // These null checks guard the long member chain. The try below ignores any failure
                // of these optional form tweaks.
                if (modifyForm != null && modifyForm.elementBrowser != null &&
                    modifyForm.elementBrowser.bidBrowser != null &&
                    modifyForm.elementBrowser.bidBrowser.buttonConfigureGrouping != null)
                {
                    try
                    {
                        modifyForm.buttonAdjustView.Visible = false;
                        // Disposing the grouping button also removes it from its parent control,
                        // so it no longer appears in the form.
                        modifyForm.elementBrowser.bidBrowser.buttonConfigureGrouping.Dispose();
                        modifyForm.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;
                        modifyForm.elementBrowser.bidBrowser.CreateSwitchForInterferenceCheckTreeManagement();
                    }
                    catch
                    {
                    }
                }



                modifyForm._createAdditionalMenuForDataReader = false;
                modifyForm.MinimizeFormOnAdjustView = true;
                modifyForm.RefreshActiveViewAfterFormIsActivated = true;

                modifyForm.FormController = new Modify2CommonCommandsForInterference();


                // Both controllers are built from fixed string keys, and the sort/filter key
                // begins with the multi-configuration key followed by a backslash.
                Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Modless_MulticonfigurationController modlessMultiConfigurationController = new Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Modless_MulticonfigurationController("I_MC");


                Common.Controls.Modify2.Controllers.SortFilterController2 sortController = new Common.Controls.Modify2.Controllers.SortFilterController2("I_MC\\_ISF");
                modlessMultiConfigurationController.SortFilterController = sortController;
                if (_uiApp.ActiveUIDocument.Selection.Elements.Size > 0)
                {
                    sortController.FromSelection = false;
                }
                if (modlessMultiConfigurationController != null)
                {
                    modifyForm.FormMultiConfigurationController = modlessMultiConfigurationController;
                }

                modifyForm.elementBrowser.bidBrowser.initTransaction4Modless = true;
                modifyForm.ExcludeFormulasForCalculatingValue = true;
                // Hands the form the result dictionary, the element-to-space map, the run manager
                // and an XML file name. The same run manager is later read back by
                // CallbackfRefresh.
                modifyForm.ShowDialog(_uiApp, _elementIntersectionDictionary,elementSpaceDictionary, InterferenceRunManager, "InterferenceCheck_SelectedParameters.xml");
                // The optional transaction is committed only after the loading call returns, so
                // every change made during loading falls inside it.
                if (transaction != null)
                {
                    transaction.Commit();
                    transaction.Dispose();
                }



                // Set last, so the Idling handler shows the form only after loading and the commit
                // have finished.
                CanShowForm = true;
            }
            else
            {
                MessageBox.Show(Localization.GetString("messageNoInterference"), Localization.GetString("commandInterferenceCheck"), MessageBoxButtons.OK, 
                    MessageBoxIcon.Information);
            }
        }




        /// <summary>
        /// Runs on every Revit idle event while a form exists. If the form is hidden and
        /// CanShowForm is set, the flag is cleared, the updater is registered, and the form is
        /// shown modelessly with all rows selected. If the form is hidden and the flag is clear,
        /// the form has been closed: the field is cleared, the handler detaches and the updater is
        /// unregistered. In every call it then runs at most one queued action from Runner.Tasks.
        /// Idling runs where the Revit API may be called, so work from the modeless form is
        /// executed here.
        /// </summary>
        void revitApp_Idling(object sender, IdlingEventArgs e)
        {

            if (modifyForm != null)
            {
                if (!modifyForm.Visible)
                {
                    if (CanShowForm)
                    {
                        CanShowForm = false;  // Stack tarfindan yuklendigi icin ,sonrasinda cagrilmayacak
                        // Registered just before showing, so that model changes to the listed
                        // elements trigger CallbackfRefresh only while the form is open.
                        RegisterUpdater();


                        FormWrapper wrapper = new FormWrapper();
                    

                        // Show with an owner window is modeless, so Revit stays usable while the
                        // grid is open.
                        modifyForm.Show(wrapper);

                        try
                        {
                            modifyForm.elementBrowser.bidBrowser.dataGridView.SelectAll();
                        }
                        catch
                        {
                        }
                    }
                    else
                    {

                        // Clearing the field makes later idle events do nothing, because the whole
                        // body depends on it.
                        modifyForm = null;
                        revitApp.Idling -= revitApp_Idling;
                        if (_uiApp != null)
                        {
                            try
                            {
                                // Failures, for example when no updater is registered, are ignored
                                // so that teardown always completes.
                                InterferenceCheckUpdater.UnregisterUpdater(_uiApp.ActiveAddInId);
                            }
                            catch
                            {
                            }
                        }
                    }
                }


                try
                {
                    // The queue is shared with the form's code, so the check and the dequeue
                    // happen under its lock. One action is dequeued per idle event, so N queued
                    // actions need N idle events. An action that throws is already removed and is
                    // dropped silently.
                    lock (Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Runner.Tasks)
                    {
                        if (Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Runner.Tasks.Count > 0)
                        {
                            Action task = Common.Controls.Modify2.Controllers.ModifyModlessFormControls.Runner.Tasks.Dequeue();
                            task.Invoke();
                        }
                    }

                }
                catch (Exception)
                {
                }
            }
        }



        /// <summary>
        /// Gathers the ids of every result key and of every overlapping element (an id can appear
        /// more than once), then creates and registers an InterferenceCheckUpdater for the active
        /// document with those ids. The refresh callback is attached after registration. Does
        /// nothing without results, and ignores any failure.
        /// </summary>
        private void RegisterUpdater()
        {
            if (_uiApp != null && _elementIntersectionDictionary != null && _elementIntersectionDictionary.Count > 0)
            {
                try
                {
                    List<ElementId> elementIds = new List<ElementId>();


                    foreach (var pair in _elementIntersectionDictionary)
                    {
                        // Separate try blocks let one unusable element be skipped without losing
                        // the rest of the ids.
                        try
                        {
                            elementIds.Add(pair.Key.Id);
                        }
                        catch
                        {
                        }

                        if (pair.Value != null && pair.Value.Count > 0)
                        {
                            foreach (var element in pair.Value)
                            {
                                try
                                {
                                    elementIds.Add(element.Id);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }


                    EventHandler callbackRefresh = new EventHandler(CallbackfRefresh);

                    InterferenceCheckUpdater updater = new InterferenceCheckUpdater(_uiApp.ActiveAddInId);
                    updater._document = _uiApp.ActiveUIDocument.Document;
                    updater.elementIds = elementIds;
                    updater.RegisterUpdater(updater);
                    updater.callbackRefresh = callbackRefresh;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reruns the check on the elements currently in the grid, when the form is visible. It
        /// takes the live keys of ElementsDictionary plus the live mainInterferenceCheckElements
        /// values that are not already keys, checks them in a new InterferenceCheckUtilities that
        /// shares the form's space map and run manager, and removes matching pairs. The grid
        /// dictionary is then replaced, or cleared when nothing overlaps any more, and the tree is
        /// regenerated. The new instance keeps the default categoryIds (null) and DefaultRadius, so
        /// only built-in sprinklers take the radius-based route here.
        /// </summary>
        protected virtual void CallbackfRefresh(Object sender, EventArgs e)
        {
            if (modifyForm != null)
            {
                if (modifyForm.Visible)
                {
                    try
                    {
                        if ((modifyForm.elementBrowser.bidBrowser.ElementsDictionary != null &&
                            modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Count > 0) ||
                            (modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements != null &&
                            modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements.Count > 0))
                        {
                            List<Element> elementsWhichCausedTheUpdater = new List<Element>();
                            if (modifyForm.elementBrowser.bidBrowser.ElementsDictionary != null && modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Count > 0)
                            {
                                foreach (var pair in modifyForm.elementBrowser.bidBrowser.ElementsDictionary)
                                {
                                    if (pair.Key != null)
                                    {
                                        bool checkIdIsActual = true;
                                        try
                                        {
                                            // Reading Id works as a liveness probe. An element
                                            // deleted from the document throws on access and is
                                            // left out.
                                            var tempId = pair.Key.Id;
                                        }
                                        catch
                                        {
                                            checkIdIsActual = false;
                                        }

                                        if (checkIdIsActual)
                                        {
                                            elementsWhichCausedTheUpdater.Add(pair.Key);
                                        }
                                    }
                                }
                            }

                            if (modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements != null && modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements.Count > 0)
                            {
                                foreach (var pair in modifyForm.elementBrowser.bidBrowser.mainInterferenceCheckElements)
                                {
                                    bool checkIdIsActual = true;
                                    try
                                    {
                                        // Skips values that are already keys, to avoid checking an
                                        // element twice. If ElementsDictionary is null this
                                        // throws, and every main element is skipped.
                                        if (modifyForm.elementBrowser.bidBrowser.ElementsDictionary.ContainsKey(pair.Value))
                                        {
                                            checkIdIsActual = false;
                                        }

                                        var tempId = pair.Value.Id;
                                    }
                                    catch
                                    {
                                        checkIdIsActual = false;
                                    }

                                    if (checkIdIsActual)
                                    {
                                        elementsWhichCausedTheUpdater.Add(pair.Value);
                                    }
                                }
                            }

                            if(elementsWhichCausedTheUpdater!=null && elementsWhichCausedTheUpdater.Count > 0)
                            {
                                // A separate instance is used so that this form's own fields, such
                                // as modifyForm and the updater registration, are left untouched
                                // by the rerun.
                                InterferenceCheckUtilities interFerenceCheck = new InterferenceCheckUtilities(modifyForm.elementBrowser.uiApp);
                                interFerenceCheck.SetSelectedFamilyInstance = elementsWhichCausedTheUpdater;
                                interFerenceCheck.elementSpaceDictionary = modifyForm.elementBrowser.bidBrowser.elementSpaceDictionary;
                                interFerenceCheck.InterferenceRunManager = modifyForm.elementBrowser.bidBrowser.InterferenceRunManager;
                                interFerenceCheck.InvokeInterferenceCheck();
                                interFerenceCheck.EliminateRedundantInterferenceElements();
                                if (interFerenceCheck.GetElementIntersectionDictionary != null &&
                                    interFerenceCheck.GetElementIntersectionDictionary.Count > 0)
                                {
                                    modifyForm.elementBrowser.bidBrowser.ElementsDictionary =
                                        interFerenceCheck.GetElementIntersectionDictionary;

                                    modifyForm.elementBrowser.RegenerateTree(false);
                                }
                                else
                                {
                                    modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Clear();
                                    modifyForm.elementBrowser.RegenerateTree(false);
                                }
                            }
                            else
                            {
                                // When no live element is left, the grid is emptied and no check
                                // runs.
                                modifyForm.elementBrowser.bidBrowser.ElementsDictionary.Clear();
                                modifyForm.elementBrowser.RegenerateTree(false);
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
        /// Variant of InvokeInterferenceCheck that sends every element through
        /// InterferenceRun.RunInterferenceCheckForSelectedSprinkler1 with the given controller,
        /// without category routing or the metric radius override. It uses InterferenceRunManager
        /// when that is an InterferenceRun, and otherwise a new default InterferenceRun. As in
        /// InvokeInterferenceCheck, results are rebuilt only when the list is non-empty, and
        /// elementSpaceDictionary must be set.
        /// </summary>
        public void InvokeInterferenceCheck1(InterferenceCheck.Controllers.InterferenceCheckController InterferenceController)
        {

            InterferenceRun interferenceCheckRun =InterferenceRunManager as InterferenceRun;
            if (interferenceCheckRun == null)
            {
                interferenceCheckRun = new InterferenceRun();
            }
            if (_selectedFamilyInstances != null && _selectedFamilyInstances.Count > 0)
            {

                Progress.Show(Localization.GetString("commandInterferenceCheck"), true);
                _elementIntersectionDictionary = new Dictionary<Element, List<Element>>();
                int counter = 1;
                FillSpaceElementsDictionary();
                foreach (var element in _selectedFamilyInstances)
                {
                    if (element != null && element.Category != null && element.Category.Id != null)
                    {
                        Progress.SetStatus(counter + "/" + _selectedFamilyInstances.Count + " " + element.Name + " ID : " + element.Id.IntegerValue);

                        List<Element> publicNeighborElements = null;


                        interferenceCheckRun.RunInterferenceCheckForSelectedSprinkler1(element, ref publicNeighborElements, InterferenceController, elementSpaceDictionary, spaceElementsDictionary);




                        if (publicNeighborElements != null && publicNeighborElements.Count > 0)
                        {
                            _elementIntersectionDictionary.Add(element, publicNeighborElements);
                        }
                    }
                    counter++;
                }

                Progress.Hide(true);
            }
        }


        /// <summary>
        /// For a family instance that lies in a space or room, finds the elements whose geometry
        /// intersects any of its solids. Candidates are first limited to the spatial element's
        /// bounding box, with the space box preferred over the room box. The instance itself and
        /// its host are excluded. Hits from all solids are merged without duplicate ids. The ref
        /// list is created only when something is found, so it stays null otherwise, and an
        /// existing list is appended to without checking its earlier entries. Other element types,
        /// missing boxes or solids, and any exception leave the list as it is.
        /// </summary>
        public void RunInterferenceCheckForSelectedElement(Element element, ref List<Element> intersectingElements)
        {
            HashSet<int> elementIdss = new HashSet<int>();
            try
            {
                if (element != null )
                {
                    if (element is FamilyInstance)
                    {

                        FamilyInstance familyInstance = element as FamilyInstance;

                        if (familyInstance != null)
                        {

                            Autodesk.Revit.DB.Mechanical.Space space = familyInstance.GetSpace();
                            Autodesk.Revit.DB.Architecture.Room room = familyInstance.GetRoom();


                            if ((space != null || room != null))
                            {
                                BoundingBoxXYZ spaceBox = null;
                                // The room box is used only when there is no space or the space
                                // has no box.
                                if (space != null)
                                {
                                    spaceBox = space.get_BoundingBox(null);
                                }

                                if (spaceBox == null && room != null)
                                {
                                    spaceBox = room.get_BoundingBox(null);
                                }

                                if (spaceBox != null)
                                {
                                    Outline outline = new Outline(spaceBox.Min, spaceBox.Max);
                                    if (outline != null)
                                    {
                                        BoundingBoxIntersectsFilter boundingFilter = new BoundingBoxIntersectsFilter(outline);

                                        if (boundingFilter != null)
                                        {

                                            FilteredElementCollector collector = new FilteredElementCollector(element.Document);
                                            ICollection<ElementId> collectedIds = collector.WherePasses(boundingFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();

                                            if (collectedIds != null && collectedIds.Count > 0)
                                            {



                                                List<Autodesk.Revit.DB.Solid> geometryElementSolids = familyInstance.GetSolids();

                                                if (geometryElementSolids != null && geometryElementSolids.Count > 0)
                                                {
                                                    ElementInfoCS elementInfo = null;
                                                    try
                                                    {
                                                        // If host data cannot be read, the host is not
                                                        // excluded and may appear among the hits.
                                                        elementInfo = familyInstance.GetHostData();
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    foreach (var solid in geometryElementSolids)
                                                    {
                                                        if (!(solid == null))
                                                        {
                                                            // A new collector per solid because WherePasses adds
                                                            // its filter to the collector itself. Reusing one
                                                            // would require an element to intersect every solid
                                                            // at once.
                                                            collector = new FilteredElementCollector(element.Document, collectedIds);
                                                            List<ElementId> elementsWillbeExcludes = new List<ElementId>();
                                                            // The host, such as the wall or ceiling carrying the
                                                            // instance, would always intersect, so it is
                                                            // excluded along with the instance.
                                                            if (elementInfo != null && elementInfo.HostElement != null && elementInfo.HostElement.Id != null)
                                                            {
                                                                elementsWillbeExcludes.Add(elementInfo.HostElement.Id);
                                                            }

                                                            elementsWillbeExcludes.Add(element.Id);

                                                            collector.Excluding(elementsWillbeExcludes);


                                                            ElementIntersectsSolidFilter solidFilter = new ElementIntersectsSolidFilter(solid);
                                                            IList<Element> collectElement = collector.WherePasses(solidFilter).ToElements();


                                                            if (collectElement != null && collectElement.Count > 0)
                                                            {

                                                                if (intersectingElements == null)
                                                                {
                                                                    intersectingElements = new List<Element>();
                                                                }

                                                                foreach (var ele in collectElement)
                                                                {
                                                                    try
                                                                    {
                                                                        if (ele != null && ele.Id != null)
                                                                        {
                                                                            // The id set spans all solids of this call, so an
                                                                            // element touching several solids is reported once.
                                                                            if (!elementIdss.Contains(ele.Id.IntegerValue))
                                                                            {
                                                                                intersectingElements.Add(ele);
                                                                                elementIdss.Add(ele.Id.IntegerValue);
                                                                            }
                                                                        }
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }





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
        /// Sprinkler-style check for a point-based family instance in a room or space. Instead of
        /// the instance's own solids, it builds a vertical cylinder around the location point,
        /// whose radius is half the horizontal diagonal of the instance's bounding box (never less
        /// than defaultRadius) and whose height is the box height. It then collects the candidates
        /// in the spatial element's box that intersect this cylinder, excluding the instance and
        /// its host. Hits go into the ref list, which is created on the first hit, without
        /// duplicate ids. Anything that does not qualify, and any exception, leaves the list as it
        /// is.
        /// </summary>
        public void RunInterferenceCheckForSelectedSprinkler(Element element, ref List<Element> intersectingElements, double defaultRadius)
        {

            HashSet<int> elementIdss = new HashSet<int>();
            try
            {
                if (element != null )
                {
                    // Only instances placed by a single point qualify, because the cylinder is
                    // centred on that point.
                    if (element is Autodesk.Revit.DB.FamilyInstance && element.Location != null && element.Location is LocationPoint)
                    {


                        BoundingBoxXYZ boundingBoxInside = element.get_BoundingBox(null);
                        if (boundingBoxInside != null)
                        {
                            Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                            if (familyInstance != null)
                            {
                                Transform xForm = familyInstance.GetTransform();

                                // The extrusion direction comes from the instance's own Z axis, so
                                // without a transform there is no cylinder.
                                if (xForm != null && xForm.BasisZ != null)
                                {
                                    Autodesk.Revit.DB.Mechanical.Space space = familyInstance.GetSpace();
                                    Autodesk.Revit.DB.Architecture.Room room = familyInstance.GetRoom();

                                    if (space != null || room != null)
                                    {
                                        BoundingBoxXYZ spaceBox = null;
                                        if (space != null)
                                        {
                                            spaceBox = space.get_BoundingBox(null);
                                        }

                                        if (spaceBox == null && room != null)
                                        {
                                            spaceBox = room.get_BoundingBox(null);
                                        }
                                        if (spaceBox != null)
                                        {
                                            Outline outline = new Outline(spaceBox.Min, spaceBox.Max);
                                            if (outline != null)
                                            {
                                                BoundingBoxIntersectsFilter boundingFilter =
                                                    new BoundingBoxIntersectsFilter(outline);

                                                if (boundingFilter != null)
                                                {
                                                    FilteredElementCollector collector = new FilteredElementCollector(element.Document);

                                                    ICollection<ElementId> collectedIds = collector.WherePasses(boundingFilter).WhereElementIsNotElementType().WhereElementIsViewIndependent().ToElementIds();

                                                    if (collectedIds != null && collectedIds.Count > 0)
                                                    {
                                                        XYZ Location = ((LocationPoint)element.Location).Point;


                                                        #region New method for calculating extraction range with dynamic radius
                                                        XYZ minPoint = boundingBoxInside.Min;
                                                        XYZ maxPoint = boundingBoxInside.Max;


                                                        // This point shares max X and Y with min Z, so its
                                                        // distance to the minimum corner is the horizontal
                                                        // diagonal of the box. For example, a 0.3 by 0.4
                                                        // footprint gives 0.5, halved to 0.25, which is then
                                                        // raised to defaultRadius if smaller.
                                                        XYZ pointForMinMax = new XYZ(maxPoint.X, maxPoint.Y, minPoint.Z);
                                                        double minMaxDistance = pointForMinMax.DistanceTo(minPoint);
                                                        minMaxDistance = minMaxDistance / 2;
                                                        if (minMaxDistance < defaultRadius)
                                                        {
                                                            minMaxDistance = defaultRadius;
                                                        }
                                                        // Shares min X and Y with max Z, so the distance is
                                                        // the vertical extent. A box from Z 9.0 to 9.5 gives
                                                        // a height of 0.5.
                                                        XYZ pointForHeight = new XYZ(minPoint.X, minPoint.Y, maxPoint.Z);
                                                        double height = pointForHeight.DistanceTo(minPoint);


                                                        CurveLoop baseLoop = new CurveLoop();

                                                        XYZ p1 = new XYZ(Location.X, Location.Y, Location.Z);



                                                        // The circle is drawn in the global XY plane at the
                                                        // location point, as two half-circle arcs from 0 to
                                                        // π and from π to 2π that meet end to end to close
                                                        // the loop.
                                                        Autodesk.Revit.DB.Arc curveBase1 = CurveUtils.NewArc(p1, minMaxDistance, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);

                                                        Autodesk.Revit.DB.Arc curveBase2 = CurveUtils.NewArc(p1, minMaxDistance, Math.PI, Math.PI * 2, XYZ.BasisX, XYZ.BasisY);

                                                        baseLoop.Append(curveBase1);
                                                        baseLoop.Append(curveBase2);


                                                        IList<CurveLoop> curveLoops = new List<CurveLoop> { baseLoop };

                                                        // The circle is extruded by the box height from the
                                                        // location point along the instance's Z axis, so the
                                                        // cylinder starts at the insertion point rather than
                                                        // at the bottom of the box.
                                                        Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, xForm.BasisZ, height);
                                                        #endregion




                                                        // Restricted to the candidate ids found inside the
                                                        // spatial element's box, so the solid test runs only
                                                        // on nearby elements.
                                                        FilteredElementCollector collectorInside =
                                                            new FilteredElementCollector(element.Document, collectedIds);

                                                        List<ElementId> elementsWillbeExcludes = new List<ElementId>();

                                                        try
                                                        {
                                                            ElementInfoCS elementInfo = familyInstance.GetHostData();
                                                            if (elementInfo != null && elementInfo.HostElement != null && elementInfo.HostElement.Id != null)
                                                            {
                                                                elementsWillbeExcludes.Add(elementInfo.HostElement.Id);
                                                            }
                                                        }
                                                        catch
                                                        {
                                                        }

                                                        elementsWillbeExcludes.Add(familyInstance.Id);
                                                        collectorInside.Excluding(elementsWillbeExcludes);

                                                        ElementIntersectsSolidFilter solidFilter = new ElementIntersectsSolidFilter(solid);
                                                        IList<Element> collectElement =
                                                            collectorInside.WherePasses(solidFilter).ToElements();

                                                        if (collectElement != null && collectElement.Count > 0)
                                                        {
                                                            if (intersectingElements == null)
                                                            {
                                                                intersectingElements = new List<Element>();
                                                            }

                                                            foreach (var ele in collectElement)
                                                            {
                                                                try
                                                                {
                                                                    if (ele != null && ele.Id != null)
                                                                    {
                                                                        if (ele.Id.IntegerValue != element.Id.IntegerValue)
                                                                        {


                                                                            if (!elementIdss.Contains(ele.Id.IntegerValue))
                                                                            {
                                                                                intersectingElements.Add(ele);
                                                                                elementIdss.Add(ele.Id.IntegerValue);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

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
        /// Adds each selected element that passes the filter and has a space or room to the working
        /// list. It appends without clearing, and adds nothing when the filter is null.
        /// </summary>
        private void ExtractSelectedElementsWhichHasRoomSpace(ISelectionFilter filter)
        {
            if (filter != null)
            {
                foreach (Element element in _uiApp.ActiveUIDocument.Selection.Elements)
                {
                    if (filter.AllowElement(element))
                    {
                        Autodesk.Revit.DB.Mechanical.Space selectedSpace = element.GetSpace();
                        Autodesk.Revit.DB.Architecture.Room selectedRoom = element.GetRoom();


                        if (selectedSpace != null || selectedRoom != null)
                        {
                            _selectedFamilyInstances.Add(element);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Space mode. It first groups the filtered selection by the spatial element each element
        /// lies in, then lets the fill manager expand those groups into the full working list and
        /// the element-space map.
        /// </summary>
        private void ExtractSelectedElementsInRoomSpace(ISelectionFilter filter, bool searchOnlyForElementsWithSameType)
        {
            Dictionary<int, List<Element>> spatialElementSelectedElementsList = null;
            Dictionary<int, SpatialElement> spatialElementsDictionary = null;

            FillInitialInformationOfSpacesAndNumberOfElementsInEachSpace(ref spatialElementSelectedElementsList, ref spatialElementsDictionary, filter);


            FillSelectedElemensListBySeletionInSpace(spatialElementSelectedElementsList, spatialElementsDictionary, searchOnlyForElementsWithSameType);
        }


        /// <summary>
        /// Builds the category maps from the grouped selection, then delegates to fillManager,
        /// which writes _selectedFamilyInstances and elementSpaceDictionary by ref. Nothing happens
        /// when no selected element lies in a spatial element.
        /// </summary>
        private void FillSelectedElemensListBySeletionInSpace(Dictionary<int, List<Element>> spatialElementSelectedElementsList, Dictionary<int, SpatialElement> spatialElementsDictionary, bool searchOnlyForElementsWithSameType)
        {

            if (spatialElementSelectedElementsList != null && spatialElementSelectedElementsList.Count > 0)
            {
                if (ForSearchInSpatialElementUseSelectedElementsCategories)
                {
                    FillSpatialElementCategoriesList(spatialElementSelectedElementsList);
                }
                else if (!ForSearchInSpatialElementUseSelectedElementsCategories)
                {
                    // With the flag off, a caller-supplied category list is kept, and categories
                    // are derived from the selection only when that list is null or empty.
                    if (spatialElementCategories == null ||
                        (spatialElementCategories != null && spatialElementCategories.Count == 0))
                    {
                        FillSpatialElementCategoriesList(spatialElementSelectedElementsList);
                    }
                }


                fillManager.FillSpatialElementCategoriesList(spatialCategoryElements, spatialElementsDictionary, ref _selectedFamilyInstances, ref elementSpaceDictionary,
                    _uiApp.ActiveUIDocument.Document, searchOnlyForElementsWithSameType);
            }
        }

        /// <summary>
        /// Groups the filtered selection by the integer id of each element's spatial element, and
        /// records each spatial element once. Both dictionaries are created together on the first
        /// element that passes the filter, so both stay null when none pass. Elements without a
        /// spatial element are dropped.
        /// </summary>
        private void FillInitialInformationOfSpacesAndNumberOfElementsInEachSpace(ref Dictionary<int, List<Element>> spatialElementSelectedElementsList, ref Dictionary<int, SpatialElement> spatialElementsDictionary, ISelectionFilter filter)
        {
            foreach (Element element in _uiApp.ActiveUIDocument.Selection.Elements)
            {
                if (filter != null && filter.AllowElement(element))
                {
                    if (spatialElementSelectedElementsList == null)
                    {
                        spatialElementSelectedElementsList = new Dictionary<int, List<Element>>();
                        spatialElementsDictionary = new Dictionary<int, SpatialElement>();
                    }


                    SpatialElement selectedSpatialElement = element.GetSpatialElement(false);

                    if (selectedSpatialElement != null)
                    {
                        if (spatialElementSelectedElementsList.ContainsKey(selectedSpatialElement.Id.IntegerValue))
                        {
                            spatialElementSelectedElementsList[selectedSpatialElement.Id.IntegerValue].Add(element);
                        }
                        else
                        {
                            spatialElementSelectedElementsList.Add(selectedSpatialElement.Id.IntegerValue,
                                new List<Element>() { element });

                            // Added only on the first element of each spatial element, so the two
                            // dictionaries share the same keys.
                            spatialElementsDictionary.Add(selectedSpatialElement.Id.IntegerValue, selectedSpatialElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records, for every grouped element, its category id in the distinct category list and
        /// the element itself under spatialCategoryElements[spatial id][category id]. It appends to
        /// existing maps, so elements already recorded on the same instance are added again.
        /// spatialCategoryElements is created only together with spatialElementCategories.
        /// </summary>
        private void FillSpatialElementCategoriesList(Dictionary<int, List<Element>> spatialElementSelectedElementsList)
        {
            foreach (var item in spatialElementSelectedElementsList)
            {
                if (item.Value != null && item.Value.Count > 0)
                {
                    foreach (var element in item.Value)
                    {
                        if (element != null && element.Category != null && element.Category.Id != null)
                        {
                            if (spatialElementCategories == null)
                            {
                                spatialElementCategories = new List<int>();
                                spatialCategoryElements = new Dictionary<int, Dictionary<int, List<Element>>>();

                            }
                            

                            // The spatial element is looked up again per element instead of
                            // reusing the grouping key, and elements that now resolve to none are
                            // skipped.
                            SpatialElement spatialElement = element.GetSpatialElement(false);

                            if (spatialElement != null)
                            {        
                                if (!spatialElementCategories.Contains(element.Category.Id.IntegerValue))
                                {
                                    spatialElementCategories.Add(element.Category.Id.IntegerValue);
                                }
                                // A failure while filling the nested map, for example when the
                                // outer map is null, skips only that element.
                                try
                                {
                                    if (!spatialCategoryElements.ContainsKey(spatialElement.Id.IntegerValue))
                                    {
                                        spatialCategoryElements.Add(spatialElement.Id.IntegerValue,
                                            new Dictionary<int, List<Element>>());
                                    }

                                    if (!spatialCategoryElements[spatialElement.Id.IntegerValue].
                                        ContainsKey(element.Category.Id.IntegerValue))
                                    {
                                        spatialCategoryElements[spatialElement.Id.IntegerValue].
                                            Add(element.Category.Id.IntegerValue, new List<Element>());
                                    }

                                    spatialCategoryElements[spatialElement.Id.IntegerValue]
                                        [element.Category.Id.IntegerValue].Add(element);
                                }
                                catch
                                {
                                }

                            }
                        }
                    }
                }
            }
        }
    }
}
