/*
 * Wraps the Revit UI selection API into static helpers that read, replace or prompt for the
 * current selection of a UIDocument. Reader methods walk Selection.Elements as an ElementSet and
 * keep elements by category id, ISelectionFilter or runtime type. Writer methods build a fresh
 * SelElementSet and assign it to Selection.Elements, often after clearing it. Prompt methods call
 * PickObject, PickObjects, PickPoint or PickElementsByRectangle and turn the returned Reference
 * into an Element through Document.GetElement. The "OrPrompt" helpers first try the existing
 * selection and prompt only when it yields nothing. The class holds no state of its own; the only
 * shared state is the Revit selection, and many methods swallow exceptions, log them through
 * DebugUtils.WriteLine and return null, false or a partial list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Linq;
using Autodesk.Revit.Exceptions;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Static and field-free, so every call reads or writes only the selection of the document it
    /// is given, or of uiApp.ActiveUIDocument.
    /// </summary>
    public static class SelectionUtils
    {
        /// <summary>
        /// Copies the set into a new list in the set's enumeration order, keeping nulls or
        /// duplicates exactly as the set yields them. There is no null check, so a null set makes
        /// the foreach throw to the caller.
        /// </summary>
        public static List<Element> ConvertSelElementSetToElementsList(SelElementSet selElementSet)
        {
            List<Element> revitElementsList = new List<Element>();

            foreach (Element el in (ElementSet) selElementSet)
            {
                revitElementsList.Add(el);
            }

            return revitElementsList;
        }


        /// <summary>
        /// Funkcja zwraca element, który jako pierwszy został zaznaczony element. Ponieważ jest to zwykły slownik więc jako pierwszy
        /// zwraca nam algorytm wyliczenia elementu z tego slownika. Dlatego co pierwsze to pierwsze. Funkcja sluzy temu by szybko
        /// wyliczyc czy zaznaczone elementy sa takie same czy nie.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>

        public static Element GetElementSelectedFirst(UIDocument document)
        {
            // Only the first element of the enumeration is ever reached, so this costs one
            // MoveNext whatever the size of the selection.
            System.Collections.IEnumerator eSet = ((ElementSet)document.Selection.Elements).GetEnumerator();

            // The loop body returns on its first pass, so it never repeats. An empty selection
            // fails MoveNext at once and falls through to return null.
            while (eSet.MoveNext())
            {

                return (Element)eSet.Current;

            }

            return null;
        }

     

        // Funkcja odróżniająca elementy z zaznaczenia

        public static List<Element> GetElementsFromSelection(UIDocument activeUiDocument)
        {

            // Filled only with elements that pass the id and category checks below; its order
            // follows the selection's enumeration.
            var elementsForTrimRidge = new List<Element>();

            // Any exception during enumeration ends the loop and returns whatever was gathered up
            // to that point, so callers get a partial list rather than an exception.
            try
            {

                foreach (Element revitElement in (ElementSet)activeUiDocument.Selection.Elements)
                {
                    // An element counts only if it is non-null and carries a real id, that is, not
                    // ElementId.InvalidElementId.
                    if (revitElement != null && revitElement.Id != null && revitElement.Id != ElementId.InvalidElementId )
                    {
                        var category = revitElement.Category;
                        // Elements whose Category is null are dropped, so category-less items in
                        // the selection never reach callers such as GetElementInSpace.
                        if(category!=null)
                          elementsForTrimRidge.Add(revitElement);
                    }
                }

            }
            catch { }

            return elementsForTrimRidge;
        }

        /// <summary>
        /// Keeps selected elements whose category id is in catIds. Callers can pass
        /// (int)BuiltInCategory values, because a built-in category's ElementId integer equals its
        /// enum value; GetSelectedFamilyInsatncesOrPrompt does exactly this. There is no try block
        /// here, so enumeration errors reach the caller.
        /// </summary>
        public static List<Element> GetElementsFromSelection(UIDocument activeUiDocument, ICollection<int> catIds)
        {
            var elementsForTrimRidge = new List<Element>();

           

            foreach (Element revitElement in (ElementSet)activeUiDocument.Selection.Elements)
            {
                // The Category null check must come first, because reading Category.Id on a
                // category-less element would throw.
                if (revitElement != null && revitElement.Category != null)
                {
                   if (catIds.Contains(revitElement.Category.Id.IntegerValue))
                    {
                        elementsForTrimRidge.Add(revitElement);
                    }

                }
            }

            return elementsForTrimRidge;
        }
        /// <summary>
        /// The filter's AllowElement decides membership, but elements with no category are skipped
        /// before the filter ever sees them. An exception thrown by the filter ends the loop, and
        /// the list built so far is returned.
        /// </summary>
        public static List<Element> GetElementsFromSelection(UIDocument activeUiDocument, ISelectionFilter filter)
        {
            var elementsForTrimRidge = new List<Element>();

            try
            { 
                    foreach (Element revitElement in (ElementSet)activeUiDocument.Selection.Elements)
                    {
                        if (revitElement != null && revitElement.Category != null)
                        {
                            if (filter.AllowElement(revitElement))
                            {
                                elementsForTrimRidge.Add(revitElement);
                            }

                        }
                    }
                
             }
             catch { }

            return elementsForTrimRidge;
        }

        /// <summary>
        /// An element is kept only if its category id is in catIds and it is a FamilyInstance at
        /// runtime. For example, a selected wall in an allowed category is still left out.
        /// Exceptions are not caught here.
        /// </summary>
        public static List<FamilyInstance> GetFamilyInstancesFromSelection(UIDocument activeUiDocument, ICollection<int> catIds)
        {
            var elementsForTrimRidge = new List<FamilyInstance>();

            foreach (Element revitElement in (ElementSet)activeUiDocument.Selection.Elements)
            {
                if (revitElement != null && revitElement.Category != null)
                {
                    if (catIds.Contains(revitElement.Category.Id.IntegerValue))
                    {
                        if (revitElement is FamilyInstance)
                            elementsForTrimRidge.Add(revitElement as FamilyInstance);
                    }

                }
            }

            return elementsForTrimRidge;
        }
        /// <summary>
        /// This is the filter-based version of the method above, with the same FamilyInstance
        /// runtime check after AllowElement. A throwing filter cuts the result short instead of
        /// propagating.
        /// </summary>
        public static List<FamilyInstance> GetFamilyInstancesFromSelection(UIDocument activeUiDocument, ISelectionFilter filter)
        {
            var elementsForTrimRidge = new List<FamilyInstance>();

            try
            {

                    foreach (Element revitElement in (ElementSet)activeUiDocument.Selection.Elements)
                    {
                        if (revitElement != null && revitElement.Category != null)
                        {
                            if (filter.AllowElement(revitElement))
                            {
                                if (revitElement is FamilyInstance)
                                    elementsForTrimRidge.Add(revitElement as FamilyInstance);
                            }

                        }
                    }
               

            }
            catch { }

            return elementsForTrimRidge;
        }


        /// <summary>
        /// Sprawdzenie czy zaznaczenie zawiera obiekty z co najmniej dwoch kategorii
        /// </summary>
        /// <param name="uiApp"></param>
        /// <returns></returns>
        public static bool IsMultipleCategoriesSelected(UIApplication uiApp)
        {
            // Uses the active document of the application. The overloads chain UIApplication, then
            // UIDocument, then SelElementSet, and the last one does the work.
            return IsMultipleCategoriesSelected(uiApp.ActiveUIDocument);
        }
        public static bool IsMultipleCategoriesSelected(UIDocument activeUiDocument)
        {
            return IsMultipleCategoriesSelected(activeUiDocument.Selection.Elements);
        }

        public static bool IsMultipleCategoriesSelected(Selection selection)
        {
            return IsMultipleCategoriesSelected(selection.Elements);
        }

        /// <summary>
        /// Remembers the category of the first categorised element and returns true at the first
        /// element whose category Id differs. For example, a selection of wall, wall, door returns
        /// true on the door, while wall, wall returns false. Elements that are null or have no
        /// category are ignored, so a selection holding one wall and one category-less element
        /// gives false.
        /// </summary>
        public static bool IsMultipleCategoriesSelected(SelElementSet selElementSet)
        {
            Category firstSelectedElementCategory = null;

            // A null set is treated like an empty selection and yields false.
            if (selElementSet != null) // wybrano cokolwiek
            {
                foreach (Element element in (ElementSet) selElementSet)
                {
                    if (element != null && element.Category != null)
                    {
                        if (firstSelectedElementCategory == null)
                        {
                            firstSelectedElementCategory = element.Category;
                        }
                        else if (firstSelectedElementCategory.Id != element.Category.Id)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        ///  <summary>
        /// Funkcja zaznacza elementy o danych id
        /// </summary>
        /// <param name="uiDocument"></param>
        /// <param name="elementSet"></param>
        public static void SelectElements(UIDocument uiDocument, ElementSet elementSet)
        {
            // Clears the live selection first, then builds the replacement set separately and
            // assigns it at the end. Any failure outside the per-element try is logged rather than
            // thrown, which can leave the selection cleared.
            try
            {
                ((ElementSet) uiDocument.Selection.Elements).Clear();

                SelElementSet elementSetToSelect = SelElementSet.Create();

                foreach (Element el in elementSet)
                {
                    // Each element has its own try, so one element whose check or Add throws is
                    // simply skipped and the others are still selected.
                    try
                    {
                        // Null elements are skipped, and so are elements for which
                        // DocumentUtils.IsElementLinked returns true against this UIDocument's
                        // Document.
                        if (el != null)
                            if (!DocumentUtils.IsElementLinked(el, uiDocument.Document))
                                elementSetToSelect.Add(el);
                    }
                    catch
                    {

                    }
                }
                // Assigning the new set replaces the whole selection in one step, so only elements
                // that were added above end up selected.
                uiDocument.Selection.Elements = elementSetToSelect;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, FilteredElementCollector fc)  ", ex);
            }
        }
        /// <summary>
        /// Gathers every non-type element of the category from the whole document and hands them to
        /// the collector overload of SelectElements.
        /// </summary>
        public static void SelectElementsByCategory(UIDocument uiDocument, Category cat, bool clearPreviuosSelection = true)
        {
            if (clearPreviuosSelection)
                ((ElementSet)uiDocument.Selection.Elements).Clear();

            var fec = new FilteredElementCollector(uiDocument.Document);
            // WhereElementIsNotElementType limits the collector to placed elements, so the
            // category's type elements are never selected.
            fec.OfCategoryId(cat.Id).WhereElementIsNotElementType();
            // The collector overload performs no linked-element check. The collector runs over
            // uiDocument.Document itself, so every element comes from that document.
            SelectElements(uiDocument, fec );
        }

        ///  <summary>
        /// Funkcja zaznacza elementy o danych id
        /// </summary>
        /// <param name="uiDocument"></param>
        /// <param name="fc"></param>
        public static void SelectElements(UIDocument uiDocument, FilteredElementCollector fc)
        {
            // Unlike the other SelectElements overloads, this one has no clearing step; it builds
            // a new set from the collector and assigns it.
            try
            {
                SelElementSet elementSetToSelect = SelElementSet.Create();

                foreach (Element el in fc)
                {
                    try
                    {
                        if (el != null)
                            elementSetToSelect.Add(el);
                    }
                    catch
                    {

                    }
                }
                uiDocument.Selection.Elements = elementSetToSelect;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, FilteredElementCollector fc)  ", ex);
            }
        }

        /// <summary>
        /// Clears by default, then selects the non-null, non-linked elements of the list.
        /// WindowSelect calls this with clearSelection false.
        /// </summary>
        public static void SelectElements(UIDocument doc, IList<Element> elements, bool clearSelection = true)
        {
            try
            {
                if (clearSelection)
                    ((ElementSet) doc.Selection.Elements).Clear();

                SelElementSet elementSetToSelect = SelElementSet.Create();

                foreach (Element el in elements)
                {
                    try
                    {
                        if (el != null)
                            if (!DocumentUtils.IsElementLinked(el,doc.Document))
                                 elementSetToSelect.Add(el);
                    }
                    catch
                    {

                    }
                }
                doc.Selection.Elements = elementSetToSelect;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, IList<Element> elements)  ", ex);
            }
        }

        /// <summary>
        /// Same steps as the IList&lt;Element&gt; overload. A List&lt;Element&gt; argument binds
        /// here, because List&lt;Element&gt; is a closer match than IList&lt;Element&gt;.
        /// </summary>
        public static void SelectElements(UIDocument doc, List<Element> elements, bool clearSelection = true)
        {
            try
            {
                if (clearSelection)
                    ((ElementSet) doc.Selection.Elements).Clear();

                SelElementSet elementSetToSelect = SelElementSet.Create();

                foreach (Element el in elements)
                {
                    try
                    {
                        if (el != null)
                            if (!DocumentUtils.IsElementLinked(el, doc.Document))
                                elementSetToSelect.Add(el);
                    }
                    catch
                    {

                    }
                }
                doc.Selection.Elements = elementSetToSelect;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" SelectElements(Autodesk.Revit.UI.UIDocument doc, IList<Element> elements)  ", ex);
            }
        }

        /// <summary>
        /// The loop variable can be typed as Element because FamilyInstance derives from Element.
        /// Otherwise this matches the Element overloads, including the linked-element check.
        /// </summary>
        public static void SelectElements(UIDocument doc, IList<FamilyInstance> elements, bool clearSelection = true)
        {
            try
            {
                if (clearSelection)
                    ((ElementSet) doc.Selection.Elements).Clear();

                SelElementSet elementSetToSelect = SelElementSet.Create();

                foreach (Element el in elements)
                {
                    try
                    {
                        if (el != null)
                            if (!DocumentUtils.IsElementLinked(el,doc.Document))
                                 elementSetToSelect.Add(el);
                    }
                    catch
                    {

                    }
                }
                doc.Selection.Elements = elementSetToSelect;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Spublic static void SelectElements(Autodesk.Revit.UI.UIDocument doc, IList<FamilyInstance> elements)  ", ex);
            }
        }

        /// <summary>
        /// Selects every element of each listed category, gathered through
        /// CollectorUtils.GetElementsOfCategory. With initSelection true the old selection is
        /// cleared first.
        /// </summary>
        public static void SelectElementsInDocument(UIDocument uIDocument, List<Category> categories, bool initSelection)
        {
            try
            {
                if (initSelection)
                    ((ElementSet)uIDocument.Selection.Elements).Clear();

                SelElementSet elementSetToSelect = SelElementSet.Create();

                foreach (Category category in categories)
                {
                    // A category whose lookup throws is skipped, and the remaining categories are
                    // still processed.
                    try
                    {
                        var elementsOfCategory = CollectorUtils.GetElementsOfCategory(uIDocument.Document, category);
                        foreach (Element el in elementsOfCategory)
                        {
                            try
                            { 
                                    // No null or linked-element check is made here, unlike
                                    // SelectElements; every element returned for the category is
                                    // offered to the set.
                                    elementSetToSelect.Add(el);
                                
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
                uIDocument.Selection.Elements = elementSetToSelect;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex); 
            }
        }
        /// <summary>
        /// Same flow as the Category overload, keyed by BuiltInCategory values instead of Category
        /// objects.
        /// </summary>
        public static void SelectElementsInDocument(UIDocument uIDocument, List<BuiltInCategory> categories, bool initSelection)
        {
            try
            {
                if (initSelection)
                    ((ElementSet)uIDocument.Selection.Elements).Clear();

                SelElementSet elementSetToSelect = SelElementSet.Create();

                foreach (BuiltInCategory category in categories)
                {
                    try
                    {
                        var elementsOfCategory = CollectorUtils.GetElementsOfCategory(uIDocument.Document, category);
                        foreach (Element el in elementsOfCategory)
                        {
                            try
                            {
                                elementSetToSelect.Add(el);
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
                uIDocument.Selection.Elements = elementSetToSelect;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }


        /// <summary>
        /// The default here is clearSelection false. There is no per-element try, so one failing
        /// element aborts the loop before the assignment: the selection then keeps its previous
        /// contents, or stays cleared when clearSelection is true.
        /// </summary>
        public static void SelectElementsInDocument(UIDocument uidocument, List<Element> elements, bool clearSelection = false)
        {

            try
            {
                if (clearSelection)
                    ((ElementSet)uidocument.Selection.Elements).Clear();

                SelElementSet elementSetToSelect = SelElementSet.Create();

                // Null elements and elements for which DocumentUtils.IsElementLinked returns true
                // are left out.
                foreach (Element elem in elements)
                    if (elem != null)
                        if (!DocumentUtils.IsElementLinked(elem, uidocument.Document))
                               elementSetToSelect.Add(elem);

                uidocument.Selection.Elements = elementSetToSelect;

            }
            catch
            { }

        }

        /// <summary>
        /// Always clears first through ClearSelection, with no flag, then selects the non-null,
        /// non-linked instances. Failures are swallowed without logging.
        /// </summary>
        public static void SelectElementsInDocument(UIDocument uidocument, List<FamilyInstance> elements)
        {
            try
            {
                ClearSelection(uidocument);

                SelElementSet elementSetToSelect = SelElementSet.Create();

                foreach (Element elem in elements)
                    if (elem != null)
                        if (!DocumentUtils.IsElementLinked(elem, uidocument.Document))
                            elementSetToSelect.Add(elem);

                uidocument.Selection.Elements = elementSetToSelect;

            }
            catch
            { }
        }
        /// <summary>
        /// A null document does nothing. Errors raised while clearing are logged and not rethrown.
        /// </summary>
        public static void ClearSelection(UIDocument uiDocument)
        {
            try
            {
                if (uiDocument != null)
                {
                    ((ElementSet) uiDocument.Selection.Elements).Clear();
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine("   ClearSelection(UIDocument uiDocument)  ", ex);
            }
        }
        /// <summary>
        /// Zaznacza element i może na takim operuje. 
        /// </summary>
        /// <param name="uidoc"></param>
        /// <returns></returns>
        public static bool PickOne(UIDocument uidoc)
        {
            // Asks the user for a single element and reports whether one was obtained. The user
            // cancelling, or any other error, gives false with nothing logged.
            Selection sel = uidoc.Selection;
            try
            {
                // PickObject blocks until the user picks; pressing Escape raises Revit's
                // OperationCanceledException, which the empty catch below turns into false.
                Reference r = sel.PickObject(ObjectType.Element);
               
                if (r != null)
                {
                   var element = uidoc.Document.GetElement(r);
                    if (element != null)
                    {
                        // The element is added to the collection returned by Selection.Elements,
                        // rather than a new set being assigned as the SelectElements overloads do.
                        uidoc.Selection.Elements.Add(element);
                        return true;
                    }
                }
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Same as PickOne, but shows statusPrompt while picking and logs any failure, cancellation
        /// included.
        /// </summary>
        public static bool PickOne(UIDocument uidoc, string statusPrompt)
        {
            Selection sel = uidoc.Selection;
            try
            {
                Reference r = sel.PickObject(ObjectType.Element, statusPrompt);
              
                if (r != null)
                {
                  var element = uidoc.Document.GetElement(r);
                    if (element != null)
                    {
                        uidoc.Selection.Elements.Add(element);
                        return true;
                    }
                        
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ",ex);
            }

            return false;
        }


       
        public static bool WindowSelect(UIDocument uidoc, string prompt)
        {

            try
            {
                // Lets the user drag a rectangle and reports whether anything was captured. A
                // cancel or error is logged and gives false.
                Selection sel = uidoc.Selection;
               
              
                    IList<Element> archElems = sel.PickElementsByRectangle(prompt);

                    // An empty rectangle returns false before any selection call is made.
                    if (archElems.Count == 0)
                    {
                        return false;
                    }

                    if (archElems.Count > 0)
                    {
                        // Passes clearSelection false, so SelectElements skips its clearing step.
                        // Null and linked elements in the rectangle are still dropped by that
                        // method.
                        SelectElements(uidoc, archElems,false);
                        return true;
                    }

               
            }
            
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }

            return false;
        }
        /// <summary>
        /// prompts user to pick element in model to get element there
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="objectType"></param>
        /// <param name="statusPrompt"></param>
        /// <returns></returns>
        public static Element PromptUserToSelectInModel(this UIDocument uiDoc, ObjectType objectType, string statusPrompt)
        {
            // Prompts for one object of the given ObjectType and returns its element without
            // touching the current selection first. A cancel or error is logged and yields null.
            try
            {
                var pickedObject = uiDoc.Selection.PickObject(objectType, statusPrompt);
                if (pickedObject != null)
                {
                   return   uiDoc.Document.GetElement(pickedObject);
                }

            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;

        }

        /// <summary>
        /// Optionally clears the selection, then picks with selectionFilter limiting what the user
        /// can choose. Returns null on cancel or error.
        /// </summary>
        public static Element PromptUserToSelectInModel(this UIDocument uiDoc, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, bool clearBeforeSelection = true)
        {
            try
            {
                if(clearBeforeSelection)
                  ((ElementSet)uiDoc.Selection.Elements).Clear();
                var pickedObject = uiDoc.Selection.PickObject(objectType, selectionFilter, statusPrompt);
                if (pickedObject != null)
                {
                    return uiDoc.Document.GetElement(pickedObject);
                }

            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// As above (the selection cleared first), also giving the point the element was picked at;
        /// null for both where the pick is cancelled.
        /// </summary>
        public static Element PromptUserToSelectInModel(this UIDocument uiDoc, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref XYZ pickedPoint)
        {
            // pickedPoint is passed on as out, so whatever the caller stored in it is overwritten:
            // it is set to null first and to the pick's GlobalPoint on success.
            return PromptUserToSelectInModel(uiDoc, objectType, selectionFilter, statusPrompt, out pickedPoint);
        }

        /// <summary>
        /// Clears the selection, then lets the user pick several objects in one PickObjects call,
        /// which returns when the user finishes. Cancelling throws before the loop runs, so the
        /// list comes back empty.
        /// </summary>
        public static List<Element> PromptUserToSelectInModelMulti(UIDocument uiDoc, ObjectType objectType,
            ISelectionFilter selectionFilter, string statusPrompt)
        {
            var result = new List<Element>();
            try
            {
                ((ElementSet) uiDoc.Selection.Elements).Clear();
                var pickedObjects = uiDoc.Selection.PickObjects(objectType, selectionFilter, statusPrompt);

                // Null references, and references that GetElement cannot resolve, are skipped, so
                // the result can be shorter than the set of picks.
                foreach (Reference po in pickedObjects)
                {
                    if (po != null)
                    {
                        Element elem = uiDoc.Document.GetElement(po);
                        if (elem != null)
                        {
                            result.Add(elem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" PromptUserToSelectInModelMulti(UIDocument uiDoc,  ", ex);
            }
            return result;
        }
        /// <summary>
        /// Repeats single picks until the user cancels and returns every distinct element picked.
        /// The picks always use ObjectType.Element, and the filter applies only when it is
        /// non-null.
        /// </summary>
        public static List<Element> PromptUserToSelectInModelMultiEscape(UIDocument uiDoc, ObjectType objectType,
            ISelectionFilter selectionFilter, string statusPrompt)
        {
            var result = new List<Element>();
            try
            {
                ((ElementSet) uiDoc.Selection.Elements).Clear();
                try
                {
                    Reference reference = null;
                    // The loop has no exit condition. The exception thrown by PickObject when the
                    // user presses Escape is the normal way out, and it is caught by the inner
                    // catch below.
                    while (true)
                    {
                        reference = null;
                        if (selectionFilter != null)
                            reference = uiDoc.Selection.PickObject(ObjectType.Element, selectionFilter, statusPrompt);
                        else
                            reference = uiDoc.Selection.PickObject(ObjectType.Element, statusPrompt);

                        Element selectedElement = uiDoc.Document.GetElement(reference);

                        // Duplicates are dropped by Id. For example, picking A, B, A then pressing
                        // Escape returns [A, B] in first-pick order.
                        if (!result.Any(x => x.Id == selectedElement.Id))
                        {
                            result.Add(selectedElement);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached on every normal finish, since cancellation ends the loop through an
                    // exception. The elements collected so far are kept and returned.
                    DebugUtils.WriteLine(ex);
                }
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" PromptUserToSelectInModelMulti(UIDocument uiDoc,  ", ex);
            }
            return result;
        }

        public static List<Element> PromptUserToSelectInModelMultiEscape(UIDocument uiDoc, ObjectType objectType,
           string statusPrompt)
        {
            // Passes a null filter, which makes the method above use the unfiltered PickObject.
            return PromptUserToSelectInModelMultiEscape(uiDoc, objectType, null, statusPrompt);
        }


        public static Element PromptUserToSelectInModel(UIApplication uiApp, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            // Always clears the selection before picking. canceled is only ever set to true, never
            // reset, so callers must set it to false before the call to read it reliably.
            try
            {
                ((ElementSet) uiApp.ActiveUIDocument.Selection.Elements).Clear();
                Reference pickedObject = null;

                // A null filter falls back to the unfiltered PickObject overload.
                if (selectionFilter != null)
                    pickedObject = uiApp.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
                else
                         pickedObject = uiApp.ActiveUIDocument.Selection.PickObject(objectType, statusPrompt); 

                if (pickedObject != null)
                {
                    return uiApp.ActiveUIDocument.Document.GetElement(pickedObject);
                }

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException oce)
            {
                // A user cancel is told apart from other failures through canceled. Any other
                // exception leaves the flag untouched and also returns null.
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" Operation Canceled:  ", oce);
                canceled = true;
                return null;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        public static Element PromptUserToSelectInModel(UIApplication uiApp, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, bool clearBeforeSelection = true )
        {
            // Uses the active document. The filter is passed straight to PickObject, with no
            // fallback for null as in the ref canceled overload.
            try
            {
                if (clearBeforeSelection)
                    ((ElementSet) uiApp.ActiveUIDocument.Selection.Elements).Clear();

                var pickedObject = uiApp.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt); ;

                if (pickedObject != null)
                {
                    return uiApp.ActiveUIDocument.Document.GetElement(pickedObject);
                }

            }
            catch(Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        public static Element PromptUserToSelectInModel(UIApplication uiApp, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, out XYZ pickedPoint, bool clearBeforeSelection = true)
        {
            // Set before the try, so every failure path leaves the caller with null rather than an
            // unassigned value.
            pickedPoint = null;
            try
            {
                if (clearBeforeSelection)
                    ((ElementSet)uiApp.ActiveUIDocument.Selection.Elements).Clear();

                var pickedObject = uiApp.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt); ;

                if (pickedObject != null)
                {
                    // GlobalPoint is the model-space point under the cursor at the moment of the
                    // pick, returned alongside the element.
                    pickedPoint = pickedObject.GlobalPoint;
                    return uiApp.ActiveUIDocument.Document.GetElement(pickedObject);
                }

            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static Element PromptUserToSelectInModel(this UIDocument uiDoc, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, out XYZ pickedPoint, bool clearBeforeSelection = true)
        {
            // This is the UIDocument extension form of the overload above, with the same rule of
            // null first and GlobalPoint on success.
            pickedPoint = null;
            try
            {
                if (clearBeforeSelection)
                    ((ElementSet)uiDoc.Selection.Elements).Clear();

                var pickedObject = uiDoc.Selection.PickObject(objectType, selectionFilter, statusPrompt); ;

                if (pickedObject != null)
                {
                    pickedPoint = pickedObject.GlobalPoint;
                    return uiDoc.Document.GetElement(pickedObject);
                }

            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static Element PromptUserToSelectInModel(UIApplication uiApp, ObjectType objectType, string statusPrompt)
        {
            // Always clears, then picks with no filter. Returns null on cancel or error.
            try
            {
                ((ElementSet) uiApp.ActiveUIDocument.Selection.Elements).Clear();
                var pickedObject = uiApp.ActiveUIDocument.Selection.PickObject(objectType, statusPrompt);
                if (pickedObject != null)
                {
                    return uiApp.ActiveUIDocument.Document.GetElement(pickedObject);
                }

            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;

        }
        public static Reference PromptUserToSelectInModelReference(UIApplication uiApp, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            // Returns the raw Reference instead of an Element and leaves the selection as it is.
            // Returns null on any failure, cancellation included.
            try
            {
                return uiApp.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);

            }
            catch(Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;

        }

        public static Reference PromptUserToSelectInModelReference(UIApplication uiApp, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            // Resolves the active UIDocument and defers to the UIDocument overload, which does the
            // picking.
            UIDocument uiDocument = uiApp.ActiveUIDocument;
            return PromptUserToSelectInModelReference(uiDocument, objectType, selectionFilter, statusPrompt, ref canceled);

        }
        public static Reference PromptUserToSelectInModelReference(Document document, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            // Wraps the Document in a new UIDocument so the Selection API can be reached from a
            // plain Document.
            UIDocument uiDocument = new UIDocument(document);
            return PromptUserToSelectInModelReference(uiDocument, objectType, selectionFilter, statusPrompt, ref canceled);
        }
        public static Reference PromptUserToSelectInModelReference(UIDocument uiDocument, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, ref bool canceled)
        {
            // Sets canceled to true only on OperationCanceledException and never resets it. Any
            // other error is logged and also returns null.
            try
            {
                return uiDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);

            }
            catch(Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                canceled = true;
                return null;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static Element PromptUserToSelectInModelWithParameterCheck(UIApplication uiApp, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, BuiltInParameter builtInParameter, string valueForCheck )
        {
            try
            {

                // Keeps prompting until the user picks an element whose parameter matches. The
                // loop ends only by returning a match or through the exception raised by a cancel,
                // which is logged and returns null.
                while (true)
                {
                    var pickedObject = uiApp.ActiveUIDocument.Selection.PickObject( objectType,  selectionFilter,  statusPrompt);

                    if (pickedObject == null)
                    {
                        break;
                    }

                    var pickedElement = uiApp.ActiveUIDocument.Document.GetElement(pickedObject);

                      
                    if (pickedElement != null)
                    {
                        // The instance's own parameter is checked first. It matches only if it
                        // stores a non-null string equal to valueForCheck, ignoring case.
                        Parameter prm = ParameterUtils.GetParameter(pickedElement, builtInParameter);

                        // ToLower on both sides makes the test case-insensitive. For example, a
                        // stored "Lintel" matches a valueForCheck of "LINTEL".
                        if (prm != null && prm.StorageType == StorageType.String && prm.AsString() != null && prm.AsString().ToLower().Equals(valueForCheck.ToLower()))
                        {
                           return pickedElement;
                        }

                        // When the instance parameter does not match, a FamilyInstance gets a
                        // second chance through the same test on its type (Symbol). A non-matching
                        // pick just starts the next prompt.
                        if (pickedElement is FamilyInstance)
                        {
                            var type = (pickedElement as FamilyInstance).Symbol;
                            prm = ParameterUtils.GetParameter(type, builtInParameter);
                            if (prm != null && prm.StorageType == StorageType.String && prm.AsString() != null && prm.AsString().ToLower().Equals(valueForCheck.ToLower()))
                            {
                                return pickedElement;
                            }

                        }

                    }

                }


            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;

        }



        /// <summary>
        /// Returns the selected FamilyInstances of the category. When there are none, it clears the
        /// selection and prompts once, restricted by the category filter. A picked element that is
        /// not a FamilyInstance is dropped, so the list can come back empty.
        /// </summary>
        public static List<FamilyInstance> GetSelectedFamilyInsatncesOrPrompt(UIDocument uiDoc, BuiltInCategory builtinCategory, string message)
        {
            //Get selected lintel from selection or if your selection is failed to select one element prompt to select the lintel.
            List<FamilyInstance> selectedLintel = GetFamilyInstancesFromSelection(uiDoc, new List<int>() { ((int)builtinCategory) });

            if (selectedLintel.Count == 0)
            {
                // Passing true clears the selection before the prompt.
                Element elem = PromptUserToSelectInModel(uiDoc, ObjectType.Element, new SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { builtinCategory }, true), message, true);
                if (elem != null && elem is FamilyInstance)
                {
                    selectedLintel.Add(elem as FamilyInstance);
                }
            }
            return selectedLintel;
        }


        /// <summary>
        /// Same fallback as above, but the same filter both screens the current selection and
        /// restricts the prompt.
        /// </summary>
        public static List<FamilyInstance> GetSelectedFamilyInsatncesOrPrompt(UIDocument uiDoc,  ISelectionFilter filter, string message)
        {
            //Get selected lintel from selection or if your selection is failed to select one element prompt to select the lintel.
            List<FamilyInstance> selectedLintel = GetFamilyInstancesFromSelection(uiDoc,filter);

            if (selectedLintel.Count == 0)
            {
                Element elem = PromptUserToSelectInModel(uiDoc, ObjectType.Element,filter, message, true);
                if (elem != null && elem is FamilyInstance)
                {
                    selectedLintel.Add(elem as FamilyInstance);
                }
            }
            return selectedLintel;
        }

        /// <summary>
        /// Like the FamilyInstance version, but any element the filter allows is kept. A cancelled
        /// prompt leaves the list empty.
        /// </summary>
        public static List<Element> GetSelectedElementsOrPrompt(UIDocument uiDoc, ISelectionFilter filter, string message)
        {
            //Get selected lintel from selection or if your selection is failed to select one element prompt to select the lintel.
            List<Element> selectedLintel = GetElementsFromSelection(uiDoc, filter);

            if (selectedLintel.Count == 0)
            {
                Element elem = PromptUserToSelectInModel(uiDoc, ObjectType.Element, filter, message, true);
                if (elem != null )
                {
                    selectedLintel.Add(elem );
                }
            }
            return selectedLintel;
        }

        /// <summary>
        /// Keeps, not removes, the selected elements whose category id is in categoryIds; elements
        /// without a category are skipped. Exceptions propagate to the caller.
        /// </summary>
        public static List<Element> FilterOutElementsFromSelection(UIApplication uiApp,
            ICollection<int> categoryIds)
        {
            var tmpElements = new List<Element>();
            ElementSet selectedElements = uiApp.ActiveUIDocument.Selection.Elements;
            foreach (Element element in selectedElements)
            {
                if (element != null)
                {
                    if(element.Category != null)
                    if (categoryIds.Contains(element.Category.Id.IntegerValue))
                    {
                        tmpElements.Add(element);
                    }
                }
            }
            return tmpElements;
        }

        /// <summary>
        /// Same test as the UIApplication overload, applied to the given UIDocument's selection.
        /// </summary>
        public static List<Element> FilterOutElementsFromSelection(UIDocument uiDoc,
            ICollection<int> categoryIds)
        {
            var tmpElements = new List<Element>();
            ElementSet selectedElements = uiDoc.Selection.Elements;
            foreach (Element element in selectedElements)
            {
                if (element != null)
                {
                    if (element.Category != null)
                        if (categoryIds.Contains(element.Category.Id.IntegerValue))
                    {
                        tmpElements.Add(element);
                    }
                }
            }
            return tmpElements;
        }

        public static XYZ PromptUserToPickPoint(UIDocument uiDocument, string statusPrompt = "", ObjectSnapTypes objectSnapType = ObjectSnapTypes.None)
        {
            // Returns the picked point, or null when the document is null, the user cancels or the
            // pick fails. ObjectSnapTypes.None by default means the point is taken without
            // snapping.
            try
            {
                if(uiDocument !=null)
                 return uiDocument.Selection.PickPoint(objectSnapType, statusPrompt);
            }
            catch (Exception ex)
            {
               DebugUtils.WriteLine("  public static XYZ PromptUserToPickPoint  ",ex);
            }

            return null;
        }

        public static Element GetElementSelected(UIApplication uiApp)
        {

            // Returns the first element of the active document's selection, or null when the
            // selection is empty. The as cast yields null for anything that is not an Element.
            System.Collections.IEnumerator eSet = ((ElementSet)uiApp.ActiveUIDocument.Selection.Elements).GetEnumerator();

            while (eSet.MoveNext())
            {

                return eSet.Current as Element;

            }

            return null;
        }

        public static List<Element> GetElementsSelected(UIApplication uiApp, BuiltInCategory category)
        {

            try
            {
                // Delegates to the UIDocument overload. The catch here only covers failures in
                // getting ActiveUIDocument, because the callee does its own catching.
                return GetElementsSelected(uiApp.ActiveUIDocument, category);
               
            }
            catch (Exception ex)
            { NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.UIApplication uiApp, BuiltInCategory category)  ", ex); }
            return null;
        }

        public static List<Element> GetElementsSelected(UIDocument uiDoc, BuiltInCategory category)
        {

            try
            {
                // BuiltInCategory values equal the integer of the category's ElementId, so casting
                // allows a direct comparison with Category.Id.IntegerValue.
                int cat = (int)category;
                List<Element> result = new List<Element>();
                SelElementSet selectedElements = uiDoc.Selection.Elements;

                foreach (Element element in (ElementSet) selectedElements)
                {
                    // A null element or a null Category throws inside this per-element try, so
                    // such elements are skipped and the scan goes on.
                    try
                    {
                        if (element.Category.Id.IntegerValue == cat)
                            result.Add(element);
                    }
                    catch { }

                }

                return result;
            }
            catch (Exception ex)
            { NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.UIApplication uiApp, BuiltInCategory category)  ", ex); }
            return null;
        }
        public static List<Element> GetElementsSelected(UIApplication uiApp, BuiltInCategory category, Type type)
        {

            try
            {
                int cat = (int)category;
                List<Element> result = new List<Element>();
                SelElementSet selectedElements = uiApp.ActiveUIDocument.Selection.Elements;

                foreach (Element element in (ElementSet) selectedElements)
                {
                    try
                    {

                        // The runtime type must equal type exactly, so subclasses of the given
                        // type do not match, and both tests must pass for an element to be kept.
                        if (type.Equals(element.GetType()) && element.Category.Id.IntegerValue == cat)
                            result.Add(element);

                    }
                    catch { }

                }

                return result;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.UIApplication uiApp, BuiltInCategory category)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementsSelected(UIApplication uiApp, BuiltInCategory[] categories)
        {

            try
            {
                // Converts the categories to their integer ids once, so the inner loop compares
                // plain ints.
                var cats = new List<int>();
                foreach (BuiltInCategory category in categories)
                {
                    int cat = (int)category;
                    cats.Add(cat);
                }

                List<Element> result = new List<Element>();
                SelElementSet selectedElements = uiApp.ActiveUIDocument.Selection.Elements;

                foreach (Element element in (ElementSet) selectedElements)
                {
                    foreach (int cat in cats)
                    {
                        try
                        {
                            if (element.Category.Id.IntegerValue == cat)
                            {
                                result.Add(element);
                                // break ends the category scan at the first match, so an element
                                // is added once even if the array repeats a category. For example,
                                // {Walls, Walls} still adds each wall once.
                                break;
                            }

                        }
                        catch { }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.UIApplication uiApp, BuiltInCategory[] categories)  ", ex);
            }
            return null;
        }
        public static List<Element> GetElementsSelected(UIApplication uiApp)
        {
            try
            {
                // Same wrapper pattern as above: null only if reaching the active document fails.
                return GetElementsSelected(uiApp.ActiveUIDocument);
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.UIApplication uiApp)  ", ex);
            }
            return null;
        }

        public static List<Element> GetElementsSelected(Document document)
        {
            // Wraps the Document in a new UIDocument to reach its selection, then returns every
            // selected element.
            UIDocument uiDocument = new UIDocument(document);
            return GetElementsSelected(uiDocument);
        }
        public static List<Element> GetElementsSelected(UIDocument uiDocument)
        {
            try
            {
                List<Element> result = new List<Element>();
                SelElementSet selectedElements = uiDocument.Selection.Elements;

                // Copies every element with no filtering. The inner try means an Add failure skips
                // only that element.
                foreach (Element element in (ElementSet) selectedElements)
                {
                    try
                    {
                        result.Add(element);

                    }
                    catch { }

                }

                return result;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" GetElementsSelected(Autodesk.Revit.UI.UIApplication uiApp)  ", ex);
            }
            return null;
        }

        public static List<Category> GetSelectedCategories(SelElementSet selElementSet )
        {

            // Returns each distinct category among the selected elements once, in the order first
            // seen. For example, wall, door, wall gives [Walls, Doors]. Every element must have a
            // category: a null Category throws, uncaught here.
            List<Category> result = new List<Category>();
            bool exist;

            foreach (Element el in (ElementSet) selElementSet)
            {

                exist = false;
                // A linear scan of the result per element, comparing category ids as integers,
                // with no early exit.
                foreach (Category ca in result) {
                    if (ca.Id.IntegerValue == el.Category.Id.IntegerValue) exist = true;
                }
                if (!exist) {

                    string name = el.Category.Name;
                    result.Add(el.Category);
                }
              }

            return result;


        }
        public static bool isAllSelectedSkylights(this List<int> _selectedElementsIds, UIApplication _uiApp)
        {
            try
            {
                // Starts true, so an empty id list returns true. The first id that is not a
                // FamilyInstance hosted by a RoofBase sets false and stops the scan.
                bool r = true;
                foreach (var elementId in _selectedElementsIds)
                {
                  
                    var element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, elementId);

                    if (element is FamilyInstance)
                    {
                        var fi = element as FamilyInstance;
                        var host = fi.Host;
                        // A roof-hosted FamilyInstance passes. Anything else, including an
                        // instance with a null Host, falls through to the false branch.
                        if(host is RoofBase)
                        continue;
                    }

                    r = false;
                    break;
                }
               return r;
            }
            catch(Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(ex);
                return false;
            }
        }
        public static bool isAtLeastOneSkylightAndOneWindow(this List<int> _selectedElementsIds, UIApplication _uiApp)
        {
            try
            {
                // Each FamilyInstance is sorted by its host: a RoofBase host sets the first flag,
                // any other host, including null, sets the second. Ids whose element is not a
                // FamilyInstance are ignored.
                bool atLeastOneSkyight = false;
                bool atLeastOneWindow = false;
                foreach (var elementId in _selectedElementsIds)
                {

                    var element = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, elementId);

                    if (element is FamilyInstance)
                    {
                        var fi = element as FamilyInstance;
                        var host = fi.Host;
                        if (host is RoofBase)
                        {
                            atLeastOneSkyight = true;
                        }
                        else
                        {
                            atLeastOneWindow = true;
                        }
                    }
                }
                // Both flags are required. For example, one roof-hosted and one wall-hosted
                // instance give true, while two roof-hosted instances give false. An exception
                // gives false.
                if (atLeastOneWindow)
                {
                    return atLeastOneSkyight;
                }
                return false;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(ex);
                return false;
            }
        }


        public static Element GetElementInSpace(UIDocument uiDoc)
        {
            // Uses the selection only when GetElementsFromSelection yields exactly one element.
            // Zero, or two or more, lead to a prompt.
            Element selectedElement = null;

            List<Element> elements = GetElementsFromSelection(uiDoc);
            if (elements.Count == 1)
            {
                selectedElement = elements[0];
            }
            if (selectedElement == null)
            {
                // This prompt overload does not clear the selection first. A cancel leaves
                // selectedElement null, and null is returned.
                selectedElement = PromptUserToSelectInModel(uiDoc, ObjectType.Element, Ac.Mui.Localization.GetString("messageSelectElementInSpace"));
            }

            return selectedElement;
        }

        public static Element GetElementFromSelectionOrPrompt(Document doc, ISelectionFilter filter, string promtMessage = null)
        {
            // A selection of more than one element returns null at once, without prompting. With
            // exactly one element it is returned if the filter allows it. Otherwise the user is
            // prompted with the selection cleared.
            try
            {
                List<Element> selectedElement = GetElementsSelected(doc);
                if (selectedElement.Count > 1)
                {
                    return null;

                }



                Element elem = null;
                if ( selectedElement != null && selectedElement.Count > 0)
                {
                    // The only element is checked here with filter.AllowElement. An element the
                    // filter rejects falls through to the prompt.
                    foreach( Element el in selectedElement)
                    if (filter.AllowElement(el)) {
                        return el;
                    }
                }
                if (elem == null)
                {
                    // The default prompt text comes from Ac.Mui.Localization.GetString with the
                    // key shown. A non-empty promtMessage replaces it.
                    string messageUser = Ac.Mui.Localization.GetString("globalCaptionSelectElement");
                    if(!string.IsNullOrEmpty(promtMessage))
                    {
                        messageUser = promtMessage;
                    }
                    // A new UIDocument is built around doc so the extension picker can be used.
                    // Passing true clears the selection before the user picks.
                    var el = PromptUserToSelectInModel(new UIDocument(doc), ObjectType.Element, filter, messageUser, true);
                    if (el != null)
                        elem = el;
                }






                return elem;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        public static bool IsSelectionEmpy(UIApplication uiApp)
        {
            // The overloads all end in the SelElementSet version below.
            return IsSelectionEmpy(uiApp.ActiveUIDocument.Selection.Elements);
        }
        public static bool IsSelectionEmpy(UIDocument uiDocument)
        {
            return IsSelectionEmpy(uiDocument.Selection.Elements);
        }
        public static bool IsSelectionEmpy(Selection selection)
        {
            return IsSelectionEmpy(selection.Elements);
        }
        public static bool IsSelectionEmpy(SelElementSet selElementSet)
        {
            // A null set counts as empty, as does a set whose Size is 0.
            return (selElementSet == null || (selElementSet != null && ((ElementSet) selElementSet).Size==0));
        }






        public static List<Truss> GetAllTrussesFromSelection(UIDocument activeUiDocument)
        {
            List<Truss> result = new List<Truss>();
            // Keeps only the selected elements whose runtime type is Truss. Others, and nulls, are
            // skipped.
            foreach (Element revitElement in (ElementSet)activeUiDocument.Selection.Elements)
            {
                if (revitElement != null && revitElement is Truss)
                {
                    result.Add(revitElement as Truss);
                }
            }
            return result;
        }


        public static Reference PromptUserToSelectAndGetReference(UIApplication uiApp, ObjectType objectType, string statusPrompt)
        {
            try
            {

                // Clears the active selection, then returns the picked Reference. A cancel or
                // error is logged and yields null.
                uiApp.ActiveUIDocument.Selection.Elements.Clear();

                return uiApp.ActiveUIDocument.Selection.PickObject(objectType, statusPrompt); ;

                

            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

      


       

    }
}
