/*
 * Static helpers for Revit views and elements. They show and select elements in the UI, hide and
 * unhide them in a view, and set scale and room/space visibility. They also duplicate views, apply
 * templates, create 3D, plan and sheet views, place and re-centre viewports, and sum element
 * volumes. Many methods wrap the Revit call in try/catch and either log through
 * DebugUtils.WriteLine or swallow the exception, returning null, false or a partial result.
 * Others, such as NewViewSheet, GetViewport and CorrectPosition, let exceptions reach the caller.
 * VolumeUtils adds each element's computed volume to that of its nested sub-components, recursing
 * through CalculateStudVolumeSubComponents.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NordeMex.Geometry;
using UI = Autodesk.Revit.UI;
using DB = Autodesk.Revit.DB;
using NordeMex.DebugUtilities; 

namespace NordeMex.ElementUtils
{ 
    public static class ViewUtils
    {
           #region  Show elements

        /// <summary>
        /// показывает элемент в активном виде
        /// </summary>
        public static void ShowElements(UI.UIDocument document, DB.ElementSet elementSet)
        {
            try
            {
                // Any exception from UIDocument.ShowElements, for example when the set cannot be
                // shown in the current document, is logged and not rethrown.
                document.ShowElements(elementSet);
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ShowElements(UIDocument document)  ", ex);
            }
        } 
        public static void ShowElements(this List<Element> elements)
        {
            try
            {
                // Null and empty lists return early, so no UIDocument is built and nothing is
                // logged.
                if (elements == null || elements.Count == 0)
                {
                    return;
                }
                // The UIDocument is built from the first element's document, and every element in
                // the list goes into the one set shown.
                Document document = elements[0].Document;
                UI.UIDocument uidoc = new UI.UIDocument(document);
                ElementSet elementSet = new ElementSet();
                foreach (Element element in elements)
                {
                    elementSet.Insert(element);
                }

                uidoc.ShowElements(elementSet);
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ShowElements(UIDocument document)  ", ex);
            }
        }
        public static void ShowAndSelectElements(this List<Element> elements)
        {
            try
            { 
                    // If the list is empty, ShowElements returns quietly but elements[0] then
                    // throws; the catch logs it and nothing is selected.
                    ShowElements(elements);
                     UI.UIDocument uidoc = new UI.UIDocument(elements[0].Document);
                    NordeMex.ElementUtils.SelectionUtils.SelectElements(uidoc, elements, true);
             
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ShowAndSelectElement(Element element)  ", ex);
            }
        }
        public static void ShowAndSelectElements(Document document, XYZ point)
        {
            try
            {
                // The elements returned for the point are shown and then selected; an empty result
                // makes elements[0] throw, which is logged.
                List<Element> elements = CollectorUtils.GetElementsByPointContains(document, point);

                ShowElements(  elements);
                UI.UIDocument uidoc = new UI.UIDocument(elements[0].Document);

                SelectionUtils.SelectElements(uidoc, elements, true); 
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ShowAndSelectElements(Document document, XYZ point)  ", ex);
            }
        }

        /// <summary>
        /// показывает элемент в активном виде
        /// </summary>
        public static void ShowAndSelectElement(Element element)
        {
            try
            {
                // A null element passes ShowElement silently, but element.Document then throws, so
                // the catch logs it and the selection is untouched.
                ShowElement(element);
                UI.UIDocument uidoc = new UI.UIDocument(element.Document);

                // Clearing first leaves the selection holding only this element instead of adding
                // it to whatever was selected before.
                uidoc.Selection.Elements.Clear();
                uidoc.Selection.Elements.Add(element);
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ShowAndSelectElement(Element element)  ", ex);
            }
        }

        /// <summary>
        /// показывает элемент в активном виде
        /// </summary>
        public static void ShowElement(Element element)
        {
            try
            {
                // Null is ignored without logging; otherwise the single element is wrapped in a
                // set and routed through the UIDocument overload, which does its own logging.
                if (element == null)
                {
                    return;
                }
                UI.UIDocument uidoc = new UI.UIDocument(element.Document);
                ElementSet elementSet = new ElementSet();
                elementSet.Insert(element);

                ShowElements(uidoc, elementSet);
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ShowElements(UIDocument document)  ", ex);
            }
        }

        #endregion

        #region  Hide elements
        public static void HideElements(View view, ElementSet elementsForHide)
        {
            // Null arguments make the method do nothing; failures inside are logged rather than
            // thrown.
            if (elementsForHide != null && view != null)
            {
                try
                {
                    List<ElementId> ids = GeneralUtils.GetElementIds(elementsForHide);
                    // View.HideElements is only called when at least one id was produced, so an
                    // empty set never reaches Revit.
                    if (ids != null && ids.Count > 0)
                    {
                        view.HideElements(ids);
                    }
                }
                catch (Exception ex)
                {
                    NordeMex.DebugUtilities.DebugUtils.WriteLine(" HideElements(Autodesk.Revit.DB.ElementSet elementsForHide, View view)  ", ex);
                }
            }
        }
        public static void HideElement(View view, Element elementForHide)
        {
            if (elementForHide != null && view != null)
            {
                try
                {
                    // The id list always holds exactly one entry, so the hide call runs whenever
                    // both arguments are non-null.
                    List<ElementId> ids = new List<ElementId>() { elementForHide.Id };
                    if (ids != null && ids.Count > 0)
                    {
                        view.HideElements(ids);
                    }
                }
                catch (Exception ex)
                {
                    NordeMex.DebugUtilities.DebugUtils.WriteLine(" HideElements(Autodesk.Revit.DB.ElementSet elementsForHide, View view)  ", ex);
                }
            }
        }
        /// <summary>
        /// Mirrors HideElements(View, ElementSet) but calls UnhideElements, with the same null and
        /// empty-set guards and logging.
        /// </summary>
        public static void UnHideElements(View view, ElementSet elementsForUnHide)
        {
            if (elementsForUnHide != null && view != null)
            {
                try
                {
                    List<ElementId> ids = GeneralUtils.GetElementIds(elementsForUnHide);
                    if (ids != null && ids.Count > 0)
                    {
                        view.UnhideElements(ids);
                    }
                }
                catch (Exception ex)
                {
                    NordeMex.DebugUtilities.DebugUtils.WriteLine(" UnHideElements(ElementSet elementsForUnHide, View view)  ", ex);
                }
            }
        }
        public static void HideElements(View view, List<View> viewsOnView)
        {
            try
            {
                if (view != null && viewsOnView != null)
                {
                    ElementSet elsOnViewForHide = new ElementSet();
                    // Each view is treated as a plain Element; duplicates are skipped through
                    // Contains, and only those Revit reports as hideable in the view are
                    // collected.
                    foreach (Element el in viewsOnView)
                    {
                        if (!elsOnViewForHide.Contains(el) && el.CanBeHidden(view))
                        {
                            elsOnViewForHide.Insert(el);
                        }
                    }

                    // Any exception here, including from CanBeHidden, is swallowed with no
                    // logging, so the caller gets no sign of failure.
                    HideElements(view, elsOnViewForHide);
                }
            }
            catch
            {
            }
        }
        public static void HideElements(View view, List<Element> viewsOnView)
        {
            try
            {
                if (view != null && viewsOnView != null)
                {
                    ElementSet elsOnViewForHide = new ElementSet();
                    foreach (Element el in viewsOnView)
                    {
                        // Unlike the List<View> overload, elements already hidden in the view are
                        // skipped, so the hide call only receives visible, hideable, distinct
                        // elements.
                        if (!elsOnViewForHide.Contains(el) && el.CanBeHidden(view) && !el.IsHidden(view))
                        {
                            elsOnViewForHide.Insert(el);
                        }
                    }

                    HideElements(view, elsOnViewForHide);
                }
            }
            catch
            {
            }
        }
         
        #endregion

        #region   Set other  settings for view
        /// <summary>
        /// The default of 100 means a 1:100 scale; a null view is ignored and a rejected scale is
        /// swallowed silently.
        /// </summary>
        public static void SetViewScale(View view, int scale = 100)
        {
            try
            {
                if (view != null)
                {
                    view.Scale = scale;
                }
            }
            catch (Exception)
            {
            }
        }
        public static void SetFullVisibilityForRoomsAndSpacesCategory(UI.UIApplication uiApp)
        {
            try
            {
                // Works only on the active view of the active document; if there is none, the
                // outer catch swallows the resulting exception.
                if (!uiApp.ActiveUIDocument.ActiveView.GetVisibility(uiApp.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Rooms]))
                {
                    // Each SetVisibility call has its own empty catch, so a failure on Rooms does
                    // not stop the Spaces category from being turned on.
                    try
                    {
                        uiApp.ActiveUIDocument.ActiveView.SetVisibility(uiApp.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Rooms], true);
                    }
                    catch
                    {
                    }
                }
                if (!uiApp.ActiveUIDocument.ActiveView.GetVisibility(uiApp.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_MEPSpaces]))
                {
                    try
                    {
                        uiApp.ActiveUIDocument.ActiveView.SetVisibility(uiApp.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_MEPSpaces], true);
                    }
                    catch
                    {
                    }
                }

                Category rooms = uiApp.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Rooms];
                // After the parent categories, every hidden subcategory of Rooms and then of
                // Spaces is made visible, each attempt guarded separately.
                if (rooms != null && rooms.SubCategories != null && rooms.SubCategories.Size > 0)
                {
                    foreach (Category subCategory in rooms.SubCategories)
                    {
                        if (subCategory != null && subCategory.get_Visible(uiApp.ActiveUIDocument.ActiveView) == false)
                        {
                            try
                            {
                                subCategory.set_Visible(uiApp.ActiveUIDocument.ActiveView, true);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                Category spaces = uiApp.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_MEPSpaces];
                if (spaces != null && spaces.SubCategories != null && spaces.SubCategories.Size > 0)
                {
                    foreach (Category subSpace in spaces.SubCategories)
                    {
                        if (subSpace != null && subSpace.get_Visible(uiApp.ActiveUIDocument.ActiveView) == false)
                        {
                            try
                            {
                                subSpace.set_Visible(uiApp.ActiveUIDocument.ActiveView, true);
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

        #endregion


        #region SetTemplate
        public static View DuplicateWithDetailing(View view, string newName = null)
        {
            try
            {
                // The copy keeps the view's detailing elements; the document is regenerated before
                // the id is looked up so the new view can be fetched.
                ElementId newViewId = view.Duplicate(ViewDuplicateOption.WithDetailing);


                DocumentRefreshUtils.RegenerateDocument(view.Document);
                View newView = CollectorUtils.GetElement(view.Document, newViewId) as View;

                if (newName != null)
                {
                    try
                    {
                        // A name Revit rejects is ignored, leaving the duplicate with the name
                        // Revit generated; the view is still returned.
                        newView.Name = newName;
                    }
                    catch
                    {
                    }
                }
                DocumentRefreshUtils.RegenerateDocument(view.Document);

                return newView;
            }
            catch (Exception ex)
            {
                // On any other failure the error is logged and null is returned, so callers must
                // check the result.
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" DuplicateWithDetailing(View view, string newName = null)  ", ex);
            }
            return null;
        }

        public static bool ApplyTemplate(View view, View original)
        {
            try
            {
                // Copies the template-controlled parameters of original onto view; an exception is
                // logged and not rethrown.
                view.ApplyViewTemplateParameters(original);
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(  " ApplyTemplate(View result, View original)", ex);
            }
            return false;
        }

        #endregion


        #region new views
        public static View3D NewView3D(Autodesk.Revit.DB.Document doc, XYZ viewDirection)//View3D.CreateIsometric
        {
            View3D isometricView3D = null;

            try
            {
                // The isometric view is created from the document's three-dimensional view family
                // type, then reoriented to look along viewDirection.
                isometricView3D = View3D.CreateIsometric(doc, CollectorUtils.GetViewFamilyType(doc, ViewFamily.ThreeDimensional).Id);
                // Eye position is kept from the default isometric view, the forward direction is
                // replaced, and the default up direction is projected to be perpendicular to it.
                XYZ forward = viewDirection.Normalize();
                XYZ up = isometricView3D.GetOrientation().UpDirection;
                // Subtracting the component of up along forward makes them perpendicular; for
                // forward (1,0,0) and up (0.6,0,0.8), the dot product is 0.6, leaving (0,0,0.8),
                // normalised to (0,0,1).
                up = (up - forward.Multiply(up.DotProduct(forward))).Normalize();
                // The orientation uses viewDirection as given, not the normalised forward vector,
                // with the corrected up direction.
                ViewOrientation3D myViewOrientation = new ViewOrientation3D(isometricView3D.GetOrientation().EyePosition, up, viewDirection);
                isometricView3D.SetOrientation(myViewOrientation);
            }
            catch (Exception ex)
            {

                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  NewView3D creation error", ex);
            }
            // If creation succeeds but reorientation throws, the view is still returned with its
            // default isometric orientation; if creation fails, null is returned.
            return isometricView3D;

        }
        public static ViewPlan NewViewPlan(Autodesk.Revit.DB.Document document, string name, Level lev, ViewFamily viewPlanType)
        {
            ViewPlan viewPlan = null;
            try
            {
                // The plan is created on the given level from the first matching view family type;
                // a failed rename after creation still returns the new plan under its default
                // name.
                viewPlan = ViewPlan.Create(document, CollectorUtils.GetViewFamilyType(document, viewPlanType).Id, lev.Id);
                viewPlan.Name = name;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" NewViewPlan(Document document, string name, Level lev, ViewPlanType viewPlanType)", ex);
            }
            return viewPlan;
        }

        public static ViewSheet NewViewSheet(Autodesk.Revit.DB.Document document, ElementId titleBlockTypeId)
        {
            // Has no try/catch, so a failure in ViewSheet.Create reaches the caller.
            return ViewSheet.Create(document, titleBlockTypeId);
        }
        public static bool AddView(ViewSheet viewSheet, View viewToAddOnSheet, UV newLocCenter)
        {
            try
            {
                // The view's centre is placed at (U, V, 0) on the sheet; false is returned when
                // Revit refuses the placement or creation throws.
                if (Viewport.CanAddViewToSheet(viewSheet.Document, viewSheet.Id, viewToAddOnSheet.Id))
                {
                    Viewport.Create(viewSheet.Document, viewSheet.Id, viewToAddOnSheet.Id, new XYZ(newLocCenter.U, newLocCenter.V, 0));
                    return true;
                }
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" AddView(ViewSheet newSheet, View neededViewOnSheet, UV newLocCenter)", ex);
            }
            return false;
        }
        #endregion



        public static Element GetViewport(View view, ViewSheet sheet)
        {
            Element viewPort = null;
            // Only elements owned by the sheet are scanned, and the first viewport whose sheet
            // number and view name both match the given view is returned; null if none matches.
            FilteredElementCollector coll = new FilteredElementCollector(sheet.Document, sheet.Id);
            coll.OwnedByView(sheet.Id);
            IList<Element> viewPorts = coll.ToElements();
            Parameter viewSheetNumber = ParameterUtils.GetParameter(view, BuiltInParameter.VIEWPORT_SHEET_NUMBER);
            foreach (Element el in viewPorts)
            {

                if (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Viewports)
                {
                    Parameter vPort = ParameterUtils.GetParameter(el, BuiltInParameter.VIEW_NAME);
                    Parameter vPortSheetNumber = ParameterUtils.GetParameter(el, BuiltInParameter.VIEWPORT_SHEET_NUMBER);

                    // Matching compares the view's own sheet-number parameter with the viewport's,
                    // and the viewport's VIEW_NAME with view.Name.
                    if (viewSheetNumber.AsString() == vPortSheetNumber.AsString() && vPort.AsString() == view.Name)
                    {
                        viewPort = el;
                        break;
                    }
                }
            }
            return viewPort;
        }
        public static List<ViewPlan> GetFloorPlanViewsFromDocument(Document document)
        {
            FilteredElementCollector fec = new FilteredElementCollector(document);
            // The collector is limited to ViewPlan instances in the Views category; the loop below
            // keeps only those whose ViewType is FloorPlan.
            IList<Element> allViewsInOfViewPlanCategory = fec.OfCategory(BuiltInCategory.OST_Views).OfClass(typeof(ViewPlan)).ToElements();

            List<ViewPlan> views = new List<ViewPlan>();

            if (allViewsInOfViewPlanCategory != null && allViewsInOfViewPlanCategory.Count > 0)
            {
                ViewPlan resultView = null;
                foreach (Element el in allViewsInOfViewPlanCategory)
                {
                    if (el != null && el is ViewPlan &&
                        el is ViewPlan && (el as ViewPlan).ViewType == ViewType.FloorPlan)
                    {
                        resultView = el as ViewPlan;
                        if (resultView != null)
                        {
                            try
                            {
                                views.Add(resultView);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

            }
            // Returns an empty list, never null, when the document has no floor plans.
            return views;
        }

        #region Correct position

        public static void CorrectPosition(UV desiredLocation, Autodesk.Revit.DB.View placedView, ViewSheet   sheet)
        {
            // The viewport is looked up by view name and sheet number, then moved on the sheet,
            // which is passed as the View for its bounding box; nothing happens if no viewport is
            // found.
            Element viewPort = GetViewport(placedView, sheet);

            if (viewPort != null)
                CorrectPosition(desiredLocation, viewPort, sheet);
        }
        public static void CorrectPosition(UV desiredLocation, Autodesk.Revit.DB.Element placedElement, Autodesk.Revit.DB.View view)
        {
            // The element's bounding-box centre in the view is moved onto desiredLocation; for
            // desired (1,2) and centre (0.5,0.5) the move is (0.5,1.5,0).
            UV objectLocation = BoundingBoxUtils.GetCenterPoint(placedElement.get_BoundingBox(view));
            placedElement.Location.Move(new XYZ(desiredLocation.U - objectLocation.U, desiredLocation.V - objectLocation.V, 0));
        }
        #endregion





    }
    public static class VolumeUtils
    {
        /// <summary>
        /// Метод возвращает  полный объем элемента
        /// </summary>
        public static double GetElementVolume(Element el)
        {
            // Starts from the element's own computed volume and adds the recursive total of its
            // sub-components; any exception is swallowed and the running sum so far is returned.
            double elVolume = 0;

            try
            {
                // For example, a host volume of 2.0 with sub-components of 0.5 and 0.5, one of
                // which holds a nested 0.25, totals 3.25.
                double volume = ParameterUtils.GetParameterValueAsDoubleNotNullable(el, BuiltInParameter.HOST_VOLUME_COMPUTED);
                elVolume += volume;

                if (el is FamilyInstance)
                {
                    FamilyInstance famEl = el as FamilyInstance;
                    ElementSet components = SubComponentsUtils.GetSubComponentsAsElementSet(famEl);
                    if (components != null)
                    {
                        elVolume += CalculateStudVolumeSubComponents(components);
                    }
                }
            }
            catch
            { }
            return elVolume;
        }

        public static double CalculateElementsVolume(List<FamilyInstance> elements)
        {
            double resultLength = 0;
            // The try wraps the whole loop, so an exception stops the summing and returns whatever
            // was added before it; null entries are skipped.
            try
            {
                foreach (FamilyInstance el in elements)
                {
                    if (el != null)
                    {
                        double partLenght = ParameterUtils.GetParameterValueAsDoubleNotNullable(el, BuiltInParameter.HOST_VOLUME_COMPUTED);
                        resultLength += partLenght;

                        ElementSet components = SubComponentsUtils.GetSubComponentsAsElementSet(el);
                        if (components != null)
                        {
                            resultLength += CalculateStudVolumeSubComponents(components);
                        }
                    }
                }
            }
            catch
            { }
            return resultLength;
        }

        public static double CalculateElementsVolume(List<Element> elements)
        {
            double resultLength = 0;
            try
            {
                // Same summing as the FamilyInstance overload, but only family instances get
                // sub-component volumes, and null entries are not filtered out.
                foreach (Element el in elements)
                {
                    double partLenght = ParameterUtils.GetParameterValueAsDoubleNotNullable(el, BuiltInParameter.HOST_VOLUME_COMPUTED);
                    resultLength += partLenght;

                    if (el is FamilyInstance)
                    {
                        FamilyInstance famEl = el as FamilyInstance;
                        ElementSet components = SubComponentsUtils.GetSubComponentsAsElementSet(famEl);
                        if (components != null)
                        {
                            resultLength += CalculateStudVolumeSubComponents(components);
                        }
                    }
                }
            }
            catch
            { }
            return resultLength;
        }
        public static double CalculateStudVolume(FamilyInstance stud)
        {
            double resultLength = 0;
            // A null stud gives 0; this overload has no try/catch, so errors from the helpers
            // reach the caller.
            if (stud != null)
            {

                resultLength = ParameterUtils.GetParameterValueAsDoubleNotNullable(stud, BuiltInParameter.HOST_VOLUME_COMPUTED); 
                ElementSet components = SubComponentsUtils.GetSubComponentsAsElementSet(stud);
                if (components != null)
                {
                    resultLength += CalculateStudVolumeSubComponents(components);
                }
            }
            return resultLength;
        }
        public static double CalculateStudVolumeSubComponents(ElementSet subComponents)
        {
            double resultLength = 0;
            if (subComponents != null)
            {
                // Each sub-component adds its own computed volume, then recurses into its own
                // sub-components, so every nesting level is counted once.
                foreach (FamilyInstance component in subComponents)
                {
                    double partLenght = ParameterUtils.GetParameterValueAsDoubleNotNullable(component, BuiltInParameter.HOST_VOLUME_COMPUTED);
                    resultLength += partLenght;


                    ElementSet components = SubComponentsUtils.GetSubComponentsAsElementSet(component);
                    if (components != null)
                    {
                        resultLength += CalculateStudVolumeSubComponents(components);
                    }
                }
            }
            return resultLength;
        }

    }
}
