/*
 * Narrows the section box of the 3D view that was active when the object was built, and of any
 * other 3D view made active later. The box can fit the elevation band of chosen levels, the bounds
 * of chosen elements, or a small square around a point, and ResetSectionBox later puts the first
 * view's box back. The constructor captures the starting view with its section box and clip-box
 * flag. When that view is not 3D, cantCreate is set and Current3DView returns null for the
 * object's whole life, so no boxing method edits a box. Each edit runs in a SubTransaction, which
 * Revit only lets start while the caller holds an open transaction; any exception rolls back a
 * started SubTransaction and is not rethrown.
 */
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Every boxing method reads the view through Current3DView, so calling them while different 3D
    /// views are active records each of those views for ResetSectionBox.
    /// </summary>
    public class BidBrowserDynamicSectionBoxCreator
    {
        private UIDocument _doc;

        /// <summary>
        /// Captured by the constructor and written back to the starting view by ResetSectionBox;
        /// assigning OriginalBox replaces what the reset restores.
        /// </summary>
        private BoundingBoxXYZ _originalBox;
        public BoundingBoxXYZ OriginalBox
        {
            get { return _originalBox; }
            set { _originalBox = value; }
        }

        /// <summary>
        /// The starting view's clip-box flag, captured with the box and restored by
        /// ResetSectionBox.
        /// </summary>
        private bool _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE;
        public bool OriginalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE
        {
            get { return _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE; }
            set { _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE = value; }
        }

        private View3D _view3d;
        /// <summary>
        /// Returns the active view only if it is a View3D, else null; any exception, including the
        /// one from _view3d being null after a non-3D start, also yields null.
        /// </summary>
        public View3D Current3DView
        {
            get
            {
                try
                {
                    View3D active3DView = _doc.Document.ActiveView as View3D;
                    // Views other than the starting one are recorded once each, matched by Id, so
                    // ResetSectionBox can revisit them.
                    if (active3DView != null && active3DView.Id != _view3d.Id && !_allModifiedViews.Any(x => x.Id == active3DView.Id))
                    {
                        _allModifiedViews.Add(active3DView);
                    }
                    return active3DView;
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Only grows; ResetSectionBox walks it but does not empty it, so repeated resets touch the
        /// same views again.
        /// </summary>
        private List<View3D> _allModifiedViews = new List<View3D>();

        private string _objectColumnName;
        private Document _document;

        /// <summary>
        /// Set when the view active at construction is not 3D; ResetSectionBox then does nothing.
        /// </summary>
        public bool cantCreate = false;
        public BidBrowserDynamicSectionBoxCreator(UIDocument doc)
        {
            try
            {
                _doc = doc;
                _view3d = _doc.Document.ActiveView as View3D;
                if (_view3d == null)
                {
                    cantCreate = true;
                    return;
                }
                else
                    cantCreate = false;

                // Always true here because the field has no initializer, so the box and flag are
                // always captured from the starting view.
                if (_originalBox == null)
                {
                    _originalBox = BoundingBoxUtils.GetSectionBox(_view3d);
                    _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE = ParameterUtils.GetParameterValueAsBooleanNotNullable(_view3d, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE);
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets the box's Z band from the levels of the elements listed in the grid, keeping the
        /// current X and Y extent. The bottom is 1 below the lowest such level and the top is 1
        /// below the first level above the highest one. With no grid element on a level, every
        /// level in the model is used instead.
        /// </summary>
        public virtual void BoxLevelsWithSelectedElements(DataGridView dataGridView, string objectColumnName, Document document)
        {
            SubTransaction t = null;
            try
            {
                _document = document;
                _objectColumnName = objectColumnName;
                // The collector runs on the UIDocument's document, while the document passed in is
                // only used later for Regenerate.
                FilteredElementCollector fec = new FilteredElementCollector(_doc.Document);
                IList<Element> levels_ = fec.OfClass(typeof(Level)).ToElements();
                List<Level> levels = new List<Level>();
                foreach (Element element in levels_)
                {
                    var level = element as Level;
                    if (level != null)
                    {
                        levels.Add(level);
                    }
                }
                // Deferred OrderBy over levels; it is evaluated only when the row levels turn out
                // empty.
                IEnumerable<Level> allLevels = levels.OrderBy(level => level.ProjectElevation);
                List<Level> rowLevels = new List<Level>();

                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    // A cell may hold an ElementInfoCS wrapping an element or a bare Element; any
                    // other value, or an element with no level, adds nothing. Duplicate levels are
                    // harmless because only the lowest and highest are read.
                    var elementInfo = row.Cells[_objectColumnName].Value as ElementInfoCS;
                    if (elementInfo != null && elementInfo.Element != null)
                    {
                        var level = LevelUtils.GetLevel(elementInfo.Element);
                        if (level != null)
                        {
                            rowLevels.Add(level);
                        }
                    }
                    else
                    {
                        var element = row.Cells[_objectColumnName].Value as Element;
                        if (element != null)
                        {
                            var selectedLevel = LevelUtils.GetLevel(element);

                            if (selectedLevel != null)
                            {
                                rowLevels.Add(selectedLevel);
                            }
                        }
                    }


                }
                // Reading the property here may add the active view to _allModifiedViews.
                View3D view3d = Current3DView;
                if (view3d != null)
                {
                    t = new SubTransaction(_doc.Document);
                    if (t.Start() == TransactionStatus.Started)
                    {
                        // Clearing the flag, regenerating and setting it again leaves the view
                        // with its section box active whatever its earlier state.
                        ParameterUtils.SetParameterValue(view3d, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, false);

                        DocumentRefreshUtils.RegenerateDocument(view3d.Document);

                        ParameterUtils.SetParameterValue(view3d, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, true);

                        IEnumerable<Level> selectedlevels = rowLevels.OrderBy(level => level.ProjectElevation);
                        // If the model has no levels at all, ElementAt(0) below throws and the
                        // catch rolls back the SubTransaction.
                        if (selectedlevels.Count() == 0)
                        {
                            selectedlevels = allLevels;
                        }
                        double min = selectedlevels.ElementAt(0).ProjectElevation;
                        double max = selectedlevels.ElementAt(selectedlevels.Count() - 1).ProjectElevation;

                        double maxSelected = max;
                        // Filters the unsorted list; only the lowest elevation above is used, so
                        // order does not matter. For example, with levels at 0, 10 and 20 and rows
                        // on level 10, boxTop is 20.
                        IEnumerable<Level> allaboveSelectedlevels = levels.Where(level => level.ProjectElevation > maxSelected);
                        double boxTop = 0;
                        if (allaboveSelectedlevels.Count() > 0)
                        {
                            boxTop = allaboveSelectedlevels.Min(level => level.ProjectElevation);
                        }
                        else
                        {
                            // With no level above, the top falls back to a fixed elevation of 100
                            // before the offset below, or to 100 above a level already that high.
                            boxTop = maxSelected < 100 ? 100 : maxSelected + 100;
                        }

                        // Both ends drop by 1, so the example above gives a band from 9 to 19,
                        // just under the next floor.
                        min = min - 1;
                        boxTop = boxTop - 1;

                        BoundingBoxXYZ box = BoundingBoxUtils.GetSectionBox(view3d);

                        // X and Y come from the current box unchanged; only Z is replaced.
                        SetSectionBox(box, new XYZ(box.Min.X, box.Min.Y, min), new XYZ(box.Max.X, box.Max.Y, boxTop));

                        BoundingBoxUtils.SetSectionBox(ref view3d, box);
                        t.Commit();
                        // Regenerates the passed-in document after commit so RefreshActiveView
                        // draws the new box.
                        _document.Regenerate();
                        _doc.RefreshActiveView();


                    }

                }
            }
            catch
            {
                // Only a SubTransaction that actually started is rolled back; failures before
                // Start leave the model unchanged.
                if (t != null && t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();
                }
            }
        }

        /// <summary>
        /// The single-element form of BoxLevelsWithSelectedElements: same band rule, but it skips
        /// the clip-flag toggle. A null element, or one with no level, falls back to all levels.
        /// </summary>
        public void BoxLevelsWithSelectedElement(Element elem, Document document)
        {
            SubTransaction t = null;
            try
            {
                _document = document;
                FilteredElementCollector fec = new FilteredElementCollector(_doc.Document);
                IList<Element> levels_ = fec.OfClass(typeof(Level)).ToElements();
                List<Level> levels = new List<Level>();
                foreach (Element element in levels_)
                {
                    var level = element as Level;
                    if (level != null)
                    {
                        levels.Add(level);
                    }
                }
                IEnumerable<Level> allLevels = levels.OrderBy(level => level.ProjectElevation);

                List<Level> elementLevels = new List<Level>();
                if (elem != null)
                {
                    var selectedLevel = LevelUtils.GetLevel(elem);

                    if (selectedLevel != null)
                    {
                        elementLevels.Add(selectedLevel);
                    }
                }


                View3D view3d = Current3DView;
                if (view3d != null)
                {
                    t = new SubTransaction(_doc.Document);
                    if (t.Start() == TransactionStatus.Started)
                    {
                        IEnumerable<Level> selectedlevels = elementLevels.OrderBy(level => level.ProjectElevation);
                        if (selectedlevels.Count() == 0)
                        {
                            selectedlevels = allLevels;
                        }
                        double min = selectedlevels.ElementAt(0).ProjectElevation;
                        double maxSelected = selectedlevels.ElementAt(selectedlevels.Count() - 1).ProjectElevation;

                        // Example: elem on level 5 with levels 0, 5 and 15 gives max 15; after the
                        // offset the band is 4 to 14.
                        IEnumerable<Level> allaboveSelectedlevels = levels.Where(level => level.ProjectElevation > maxSelected);
                        double max = 0;
                        if (allaboveSelectedlevels.Count() > 0)
                        {
                            max = allaboveSelectedlevels.Min(level => level.ProjectElevation);
                        }
                        else
                        {
                            max = maxSelected < 100 ? 100 : maxSelected + 100;
                        }

                        min = min - 1;
                        max = max - 1;

                        BoundingBoxXYZ box = BoundingBoxUtils.GetSectionBox(view3d);

                        SetSectionBox(box, new XYZ(box.Min.X, box.Min.Y, min), new XYZ(box.Max.X, box.Max.Y, max));
                        BoundingBoxUtils.SetSectionBox(ref view3d, box);
                        t.Commit();
                        _document.Regenerate();
                        _doc.RefreshActiveView();
                    }
                }
            }
            catch
            {
                if (t != null && t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();
                }
            }
        }


        /// <summary>
        /// Writes min and max into currentBox and enables it; a null box is ignored and any
        /// exception is swallowed. With a Transform, only Z is mapped from model into box
        /// coordinates through the inverse transform, while X and Y are kept as given.
        /// </summary>
        private void SetSectionBox(BoundingBoxXYZ currentBox, XYZ min, XYZ max)
        {
            try
            {
                if (currentBox != null)
                {
                    if (currentBox.Transform != null)
                    {
                        currentBox.Min = PointUtils.GetXYZWithZ(min, currentBox.Transform.Inverse.OfPoint(min).Z);
                        currentBox.Max = PointUtils.GetXYZWithZ(max, currentBox.Transform.Inverse.OfPoint(max).Z);
                        currentBox.Enabled = true;
                    }
                    else
                    {
                        currentBox.Min = min;
                        currentBox.Max = max;
                        currentBox.Enabled = true;
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Fits the box to the union of the elements' bounding boxes, widened in plan and adjusted
        /// in height, then shows the elements. A null or empty list, or elements with no bounding
        /// box, still commit and refresh, leaving the box unchanged.
        /// </summary>
        public void BoxSelectedElements(List<Element> elements, Document document)
        {
            SubTransaction t = null;
            try
            {
                _document = document;
                View3D view3d = Current3DView;
                if (view3d != null)
                {
                    t = new SubTransaction(_doc.Document);
                    if (t.Start() == TransactionStatus.Started)
                    {
                        if (elements != null && elements.Count > 0)
                        {
                            Outline outline = null;
                            // The first box seeds the Outline; later boxes grow it through both
                            // corners, so the result is the axis-aligned union.
                            foreach (Element element in elements)
                            {
                                BoundingBoxXYZ box = BoundingBoxUtils.GetBoundingBox(element);
                                if (box != null)
                                {
                                    if (outline == null)
                                    {
                                        outline = new Outline(box.Min, box.Max);
                                    }
                                    else
                                    {
                                        outline.AddPoint(box.Min);
                                        outline.AddPoint(box.Max);
                                    }
                                }
                            }
                            if (outline != null)
                            {
                                XYZ min = outline.MinimumPoint;
                                XYZ max = outline.MaximumPoint;

                                // A union under 3 tall is padded by 1 below and above, so Z 10 to
                                // 12 becomes 9 to 13.
                                if (Math.Abs(min.Z - max.Z) < 3)
                                {
                                    min = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, outline.MinimumPoint.Z - 1);
                                    max = new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z + 1);
                                }
                                // A union 4 or more tall keeps its bottom and loses 0.5 at the
                                // top, so Z 0 to 10 becomes 0 to 9.5. Heights from 3 up to 4 pass
                                // through unchanged.
                                if (Math.Abs(outline.MinimumPoint.Z - outline.MaximumPoint.Z) >= 4)
                                {
                                    min = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, outline.MinimumPoint.Z);
                                    max = new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z - 0.5);
                                }


                                // A near-zero diagonal skips the box change but still commits.
                                if (min.DistanceTo(max) > 0.1)
                                {
                                    XYZ p1 = min;
                                    XYZ p2 = max;
                                    XYZ v = VectorUtils.GetVector(p1, p2);
                                    double ang = v.AngleTo(XYZ.BasisZ);
                                    // p3 and p4 are the corners sharing p1's Z and one of its plan
                                    // coordinates. The vectors toward them are flattened to Z 0,
                                    // so the Expand3 call below only works in plan.
                                    XYZ p3 = new XYZ(p1.X, p2.Y, p1.Z);
                                    XYZ v1 = VectorUtils.GetVector(p1, p3);
                                    XYZ p4 = new XYZ(p2.X, p1.Y, p1.Z);
                                    XYZ v2 = VectorUtils.GetVector(p1, p4);
                                    v1 = PointUtils.GetXYZWithZ(v1, 0);
                                    v2 = PointUtils.GetXYZWithZ(v2, 0);
                                    BoundingBoxXYZ expandedBox = new BoundingBoxXYZ() { Min = p1, Max = p2, Enabled = true };
                                    expandedBox.Expand3(v1, v2, 5);
                                    p1 = expandedBox.Min;
                                    p2 = expandedBox.Max;
                                    // Expand3 may alter Z, so the heights chosen above are written
                                    // back onto both corners.
                                    p1 = PointUtils.GetXYZWithZ(p1, min.Z);
                                    p2 = PointUtils.GetXYZWithZ(p2, max.Z);
                                    BoundingBoxXYZ sectionBox = new BoundingBoxXYZ() { Min = p1, Max = p2, Enabled = true };
                                    // The new box has no custom transform, so SetSectionBox only
                                    // re-applies the same corners and enables it.
                                    SetSectionBox(sectionBox, p1, p2);
                                    BoundingBoxUtils.SetSectionBox(ref view3d, sectionBox);

                                }
                            }

                        }

                        t.Commit();
                        _document.Regenerate();
                        _doc.RefreshActiveView();
                        // Runs after the commit and refresh, so the elements are shown with the
                        // new box in place.
                        elements.ShowElements();
                    }
                }
            }
            catch
            {
                if (t != null && t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();
                }
            }
        }

        /// <summary>
        /// Boxes a 6 by 6 plan square centred on the point. Z runs from 1 below the level found for
        /// the point's elevation to 1 below the next level above it, or to 99 when there is none (99
        /// above the level when it is 100 or more). A host, when given, is then shown and selected.
        /// </summary>
        public void BoxLevelsAndPointWithSelectedElement(List<Element> elements, Element host, XYZ point, Document document)
        {
            SubTransaction t = null;
            try
            {
                _document = document;

                View3D view3d = Current3DView;
                if (view3d != null)
                {
                    t = new SubTransaction(_doc.Document);
                    if (t.Start() == TransactionStatus.Started)
                    {

                        // A null level makes the next line throw, and the catch rolls back.
                        Level level = LevelUtils.GetLevelByElevation(point.Z, false, document, true);
                        double min = level.ProjectElevation;

                        double maxSelected = level.ProjectElevation;
                        // Levels here come from the passed-in document, not the UIDocument's.
                        IEnumerable<Level> allaboveSelectedlevels = LevelUtils.GetAllLevels(document).Where(t1 => t1.ProjectElevation > maxSelected);
                        double max = 0;
                        if (allaboveSelectedlevels.Count() > 0)
                        {
                            max = allaboveSelectedlevels.Min(t1 => t1.ProjectElevation);
                        }
                        else
                        {
                            max = maxSelected < 100 ? 100 : maxSelected + 100;
                        }

                        min = min - 1;
                        max = max - 1;
                        // Opposite corners 3 out on each plan axis; for a point at (10, 20, 5)
                        // they span X 7 to 13 and Y 17 to 23.
                        XYZ xyz = point + XYZ.BasisX * 3 + XYZ.BasisY * 3;
                        XYZ xyz1 = point + XYZ.BasisX.Negate() * 3 + XYZ.BasisY.Negate() * 3;

                        // Each corner takes a different Z, so the component-wise Min and Max below
                        // are needed to order them. A level at 0 with the next at 12 gives Z from
                        // -1 to 11.
                        xyz = PointUtils.GetXYZWithZ(xyz, min);
                        xyz1 = PointUtils.GetXYZWithZ(xyz1, max);

                        BoundingBoxXYZ box1 = new BoundingBoxXYZ() { Min = new XYZ(Math.Min(xyz.X, xyz1.X), Math.Min(xyz.Y, xyz1.Y), Math.Min(xyz.Z, xyz1.Z)), Max = PointUtils.GetXYZMax(xyz, xyz1), Enabled = true };
                        BoundingBoxUtils.SetSectionBox(ref view3d, box1);
                    }
                    // Runs whether or not Start succeeded.
                    t.Commit();
                    _document.Regenerate();
                    _doc.RefreshActiveView();

                    // The host is shown and selected only after the box is committed and the view
                    // refreshed.
                    if (host != null)
                    {
                        List<Element> elem_ = new List<Element>();
                        elem_.Add(host);
                        elem_.ShowAndSelectElements();
                    }
                }
            }
            catch
            {
                if (t != null && t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();
                }
            }
        }


        /// <summary>
        /// Returns a new list of the floors, walls, roofs and ceilings in the input, skipping null
        /// elements and null categories. An exception partway through returns what was gathered so
        /// far.
        /// </summary>
        private List<Element> LeavOnlyCutOpeningHosts(List<Element> elements)
        {
            List<Element> elements_ = new List<Element>();
            try
            {
                foreach (Element element in elements)
                {
                    if (element != null)
                    {
                        if (element.Category != null)
                        {
                            if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
                                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs ||
                                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings)
                            {
                                elements_.Add(element);
                            }

                        }
                    }
                }
            }
            catch { }
            return elements_;
        }

        /// <summary>
        /// Restores the starting view's box and clip flag. Every other recorded 3D view only gets
        /// its clip flag cleared and set again, ending active; their boxes are not restored.
        /// </summary>
        public virtual void ResetSectionBox()
        {
            SubTransaction t = null;
            try
            {
                if (!cantCreate)
                {
                    t = new SubTransaction(_doc.Document);
                    if (t.Start() == TransactionStatus.Started)
                    {
                        // Skipped when GetSectionBox gave no box at construction, leaving the
                        // starting view as it is.
                        if (_view3d != null && _originalBox != null)
                        {
                            BoundingBoxUtils.SetSectionBox(ref _view3d, _originalBox);
                            ParameterUtils.SetParameterValue(_view3d, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE);
                        }
                        if (_allModifiedViews != null && _allModifiedViews.Count > 0)
                        {
                            try
                            {
                                // Nested catch: a failure on any view stops the rest of the loop
                                // but still lets the commit below run.
                                _allModifiedViews.ForEach(x => ParameterUtils.SetParameterValue(x, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, false));

                                DocumentRefreshUtils.RegenerateDocument(_doc.Document);

                                _allModifiedViews.ForEach(x => ParameterUtils.SetParameterValue(x, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, true));
                            }
                            catch { }
                        }

                    }
                    t.Commit();
                    try
                    {
                        // _document is only set by a boxing method, so a reset before any boxing
                        // skips Regenerate.
                        if (_document != null)
                        {
                            _document.Regenerate();
                        }
                    }
                    catch { }
                    _doc.RefreshActiveView();

                }
            }
            catch
            {
                if (t != null && t.GetStatus() == TransactionStatus.Started)
                {
                    t.RollBack();
                }
            }
        }


    }
}
