/*
 * Keeps a modeless form's element browser in step with Revit model changes by acting as a dynamic
 * model updater. Registration adds addition, deletion and any-change triggers for a multicategory
 * filter, and Revit then calls Execute. Execute turns added elements into browser rows, removes
 * deleted ids from the tree view and grid, and refreshes modified elements. The instance fields
 * _document, _uiApp and modifyFormModless are shared state and must be set before the instance
 * RegisterUpdater or Execute runs. The static helpers build throwaway instances only to obtain the
 * same UpdaterId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;
using NordeMex.ElementExtentions;
using NordeMex.Geometry;
using System.Collections;
using System.Windows;
using System.Windows.Forms;
using NordeMex.DebugUtilities;
using NordeMex.Global;

namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public class ModifyModlessTriger : IUpdater
    {
        public static bool m_updateActive;

        private AddInId addinID;
        /// <summary>
        /// Built from the add-in id and a fixed GUID, so every instance created with the same
        /// AddInId yields an equal UpdaterId; the static helpers rely on this to find the
        /// registered updater.
        /// </summary>
        private UpdaterId updaterID;

        /// <summary>
        /// Used for the triggers added by the instance RegisterUpdater and for looking up added and
        /// modified elements in Execute.
        /// </summary>
        public Document _document;
        private UIDocument _uidoc;
        /// <summary>
        /// Supplies the application to CategoryUtils.ChooseCategory and the active document whose
        /// path decides read-only rows in Execute.
        /// </summary>
        public UIApplication _uiApp;
         

        public ICollection<ElementId> elementIds = null;
        public EventHandler callbackRefresh;

        /// <summary>
        /// Execute reads this on every call without a null check, so while it is unset each call
        /// ends in the outer catch and the browser is left unchanged.
        /// </summary>
        public MODIFY2_TEST modifyFormModless;

        public ModifyModlessTriger(AddInId id)
        {
            addinID = id;
            updaterID = new UpdaterId(addinID, new Guid("9770da06-e44f-4a97-bb80-3e67150b37fb"));
        }

        public string GetAdditionalInformation()
        {
            return Tallenex.Mui.Localization.GetString("messageElemetsStateUpdaterAdditionalInformation");
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPFixtures;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }

        public string GetUpdaterName()
        {
            return Tallenex.Mui.Localization.GetString("globalCaptionElemetsStateUpdater");
        }

        /// <summary>
        /// Registers the updater without any triggers. UpdateTriggerCategoriesHandler can add
        /// triggers afterwards, because it requires an existing registration, but the instance
        /// RegisterUpdater then does nothing.
        /// </summary>
        public static void RegisterUpdater(AddInId addInId)
        {
            IUpdater updater = new ModifyModlessTriger(addInId);
            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
            }
        }
 
        
        /// <summary>
        /// Stores only the form reference; the ref parameter is not written back.
        /// </summary>
        public void SetModifyForm(ref MODIFY2_TEST modifyFormModless)
        {
            this.modifyFormModless = modifyFormModless;
        }

        /// <summary>
        /// Registers and adds triggers only when the updater is not registered yet. Categories are
        /// chosen by precedence: a non-empty id set goes through ChooseCategory, else a non-empty
        /// category list is used directly, else ChooseCategory with null. For example, passing both
        /// a list and an id set ignores the list. _uiApp and _document must be set first.
        /// </summary>
        public void RegisterUpdater(IUpdater updater, List<Category> predefinedCategories = null, HashSet<Int32> predefinedCategoriesIds = null)
        {

            if (!UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(updater, true);
                List<ElementId> catId = new List<ElementId>();

                if (predefinedCategoriesIds != null && predefinedCategoriesIds.Count > 0)
                {
                    Dictionary<String, Category> categoryDictionatyLinkInstance = CategoryUtils.ChooseCategory(_uiApp, predefinedCategoriesIds);
                    foreach (KeyValuePair<String, Category> kvpair in categoryDictionatyLinkInstance)
                    {
                        if (kvpair.Value != null && kvpair.Value.Id != null)
                        {
                            catId.Add(kvpair.Value.Id);
                        }
                    }
                }
                else
                {

                    if (predefinedCategories != null && predefinedCategories.Count > 0)
                    {
                        foreach (Category cat in predefinedCategories)
                        {
                            // Categories with an invalid id are skipped, so a list holding only
                            // such entries leaves catId empty.
                            if (cat != null && cat.Id != ElementId.InvalidElementId)
                            {
                                catId.Add(cat.Id);
                            }
                        }
                    }
                    else
                    {
                        Dictionary<String, Category> categoryDictionatyLinkInstance = CategoryUtils.ChooseCategory(_uiApp, null);
                        foreach (KeyValuePair<String, Category> kvpair in categoryDictionatyLinkInstance)
                        {
                            if (kvpair.Value != null && kvpair.Value.Id != null)
                            {
                                catId.Add(kvpair.Value.Id);
                            }
                        }
                    }
                }

                // The false argument keeps elements in the listed categories rather than excluding
                // them.
                ElementMulticategoryFilter filterElements = new ElementMulticategoryFilter(catId, false);
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filterElements, Element.GetChangeTypeElementAddition());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filterElements, Element.GetChangeTypeElementDeletion());
                // The any-change trigger also reports modifications. Execute tells the three kinds
                // apart through the separate id lists in UpdaterData.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), _document, filterElements, Element.GetChangeTypeAny());
                 
            }

        }

        /// <summary>
        /// Computes the id from a temporary instance and unregisters if present. Errors are logged,
        /// not rethrown, so shutdown code calling this continues.
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId)
        {
            try
            {
                IUpdater updater = new ModifyModlessTriger(addInId);
                if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()) == true)
                {
                    UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" UnregisterUpdater(AddInId addInId)  ", ex);
            }
        }


        /// <summary>
        /// Runs only when the browser's ExecuteUpdater flag is set, in three phases: additions,
        /// deletions, then modifications. The modification phase uses the added and deleted id
        /// lists to avoid double handling. Any exception in the body is swallowed.
        /// </summary>
        public void Execute(UpdaterData data)
        {

            try
            {

                if (modifyFormModless.elementBrowser.ExecuteUpdater)
                {
                    // Kept beyond the addition phase because the modification phase checks
                    // modified ids against it.
                    ICollection<ElementId> newElIds = data.GetAddedElementIds();

                    List<Element> newElements = new List<Element>();

                    foreach (ElementId newId in newElIds)
                    {
                        // Lookups go through _document, not data.GetDocument().
                        Element newElement = CollectorUtils.GetElement(_document, newId);
                        // The browser's Check decides which new elements belong in it. Elements it
                        // rejects produce no row.
                        if (modifyFormModless.elementBrowser.Check(newElement))
                        {
                            newElements.Add(newElement);
                        }
                    }

                    if (newElements != null && newElements.Count > 0)
                    {

                        // Inner try so that a failure while building or inserting rows still lets
                        // the deletion and modification phases run.
                        try
                        {
                            String specifiedParametersFileName = modifyFormModless.elementBrowser._specifiedParametersFileName;
                            // Field groups come from the browser's specified-parameters file and
                            // control which fields each ElementInfoCS is filled with.
                            ElementFieldGroups groups = modifyFormModless.GetAgregattedGroups(specifiedParametersFileName, false);
                         
                            ElementsToDataTable convertToTable = new ElementsToDataTable(false);
                            List<ElementInfoCS> elements = new List<ElementInfoCS>();
                            foreach (Element element in newElements)
                            { 
                                if (element != null && element.Document != null)
                                {
                                    ElementInfoCS elementsInfo = new ElementInfoCS(element, false);
                                    // A one-item list holding only the element's own document, as
                                    // InitalizeFieldsByGroups expects a list.
                                    List<Document> docs = new List<Document>(1);
                                    docs.Add(element.Document);
                                    List<Document> _docs = docs;
                                    elementsInfo.InitalizeFieldsByGroups(element, _docs, false, groups);
                                    // Elements whose document path differs from the active
                                    // document's path are marked read-only in the browser.
                                    if (_uiApp.ActiveUIDocument.Document.PathName != element.Document.PathName)
                                    {
                                        elementsInfo.ReadOnly = true;
                                    } 
                                    elements.Add(elementsInfo);
                                }
                            }

                            // The browser's parameter and grouping collections are passed by ref,
                            // so BuildTable may update them as it builds the table for the new
                            // elements.
                            System.Data.DataTable tableToAdd = convertToTable.BuildTable(elements, modifyFormModless.elementBrowser.hiddenColumns, ref modifyFormModless.elementBrowser.allParameters, ref modifyFormModless.elementBrowser.commonParameters, modifyFormModless.elementBrowser._allDocuments, false, true, ref modifyFormModless.elementBrowser.groupingParameters);

                            if (tableToAdd != null && tableToAdd.Rows.Count > 0)
                            {
                                foreach (DataRow addedRow in tableToAdd.Rows)
                                {
                                    // Rows are copied column by column by name into the browser's
                                    // own schema. A column the new table lacks throws, the empty
                                    // catch skips it, and that cell keeps its default. For
                                    // example, a browser column absent from tableToAdd stays
                                    // DBNull in the copied row.
                                    DataRow browserRow = modifyFormModless.elementBrowser._dataTable.NewRow();
                                    foreach (DataColumn column in modifyFormModless.elementBrowser._dataTable.Columns)
                                    {
                                        try
                                        {
                                            browserRow[column.ColumnName] = addedRow[column.ColumnName];
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    modifyFormModless.elementBrowser._dataTable.Rows.Add(browserRow);

                                }
                             

                                // The tree view is told once, after every new row is in the data
                                // table.
                                modifyFormModless.elementBrowser.bidBrowser.AddNewDataRowentryToTreeView();
                            }

                            // The grid receives tableToAdd even when it is null or has no rows.
                            modifyFormModless.elementBrowser.AddNewDataRowsToGrid(tableToAdd);

                        }
                        catch
                        {
                        }
                    }

                    // Deletion phase; its id list is also reused by the modification phase.
                    ICollection<ElementId> deletedElementIds = data.GetDeletedElementIds();
                    if (deletedElementIds != null && deletedElementIds.Count > 0)
                    {
                        // Unlike the other phases, this lookup uses the document reported by
                        // UpdaterData.
                        Document document = data.GetDocument();
                        HashSet<Int32> deletedIds = new HashSet<int>();

                        foreach (ElementId deletedId in deletedElementIds)
                        {
                            if (deletedId != null)
                            {
                                // The set drops duplicate ids. An id is recorded only when the
                                // lookup returns no element, meaning it is gone from the document.
                                if (!(deletedIds.Contains(deletedId.IntegerValue)))
                                {
                                    Element element = CollectorUtils.GetElement(document, deletedId);
                                    if (element == null)
                                    {
                                        deletedIds.Add(deletedId.IntegerValue);
                                    }
                                }
                            }
                        }

                        // Tree view and grid both receive the same integer id set, so they drop
                        // the same rows.
                        modifyFormModless.elementBrowser.bidBrowser.RemoveElementsFromDataTableTreeView(deletedIds);
                        modifyFormModless.elementBrowser.RemoveDataRowsFromGrid(deletedIds);
                    }

                    // Modification phase. Only elements in the browser's selected categories are
                    // refreshed.
                    ICollection<ElementId> modifiedIds = data.GetModifiedElementIds();
                    if (modifiedIds != null)
                    {
                        foreach (ElementId elementId in modifiedIds)
                        {
                            bool alreadyHandled = false;
                            int modifiedIdValue = elementId.IntegerValue;
                            Element modifiedElement = CollectorUtils.GetElement(_document, elementId);
                            if (modifyFormModless.elementBrowser.IsElementInSelectedCategories(modifiedElement))
                            {
                                // An element created and then edited in one transaction appears in
                                // both the added and the modified lists. Its row was already built
                                // above, so it is skipped here; the same applies to ids also
                                // listed as deleted.
                                if (newElIds != null)
                                {
                                    foreach (ElementId addedId in newElIds)
                                    {
                                        if (addedId.IntegerValue == modifiedIdValue)
                                        {
                                            alreadyHandled = true;
                                            break;
                                        }
                                    }
                                }

                                if (!alreadyHandled)
                                {
                                    if (deletedElementIds != null)
                                    {
                                        foreach (ElementId deletedId in deletedElementIds)
                                        {
                                            if (deletedId.IntegerValue == modifiedIdValue)
                                            {
                                                alreadyHandled = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (!alreadyHandled)
                                    {
                                        // Refreshes the existing browser row for an element that
                                        // was only modified.
                                        modifyFormModless.elementBrowser.UpdateData(modifiedElement);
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
        /// Replaces this document's triggers with ones for the given categories. It acts only when
        /// the updater is already registered and at least one category has a valid id; otherwise
        /// the existing triggers stay. Errors are swallowed.
        /// </summary>
        public static void UpdateTriggerCategoriesHandler(AddInId addInId, Document doc, List<Category> predefinedCategories)
        {
            try
            {
                if (addInId != null && doc != null && predefinedCategories != null)
                {
                    IUpdater updater = new ModifyModlessTriger(addInId);
                    if (UpdaterRegistry.IsUpdaterRegistered(updater.GetUpdaterId()))
                    {
                        
                        if (predefinedCategories != null && predefinedCategories.Count > 0)
                        {
                            List<ElementId> catId = new List<ElementId>();

                            foreach (Category cat in predefinedCategories)
                            {
                                if (cat != null && cat.Id != ElementId.InvalidElementId)
                                {
                                    catId.Add(cat.Id);
                                }
                            }

                            if (catId.Count > 0)
                            {
                                // Old triggers for this document are removed before the new ones
                                // are added, so categories left out of the list stop firing.
                                // Triggers on other documents are untouched.
                                UpdaterRegistry.RemoveDocumentTriggers(updater.GetUpdaterId(), doc);
                                ElementMulticategoryFilter filterElements = new ElementMulticategoryFilter(catId, false);
                                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), doc, filterElements, Element.GetChangeTypeElementAddition());
                                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), doc, filterElements, Element.GetChangeTypeElementDeletion());
                                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), doc, filterElements, Element.GetChangeTypeAny());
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
