/*
 * Adds a check box to a data panel; while it is ticked, the section box of the active Revit 3D
 * view is narrowed to the levels or extents of the elements the panel lists or selects, and the
 * view is restored when it is unticked or the form closes. The constructor records the active 3D
 * view with its section box and clip-box flag, and hooks the form's closing and the tree's
 * selection events. CreateDynamicSectionBoxControl must then be called to build the check box,
 * which the session and check-change members read. Check changes and tree selections send
 * BoxLevelsWithSelectedElements or ResetSectionBox through the task executor under
 * ModelessDomainName, while element selections call BoxLevelsWithSelectedElement222 directly. When
 * FormDialogType is Modeless, each box method wraps its work in an outer transaction plus a
 * sub-transaction on the DocumentContainer, and the check state is kept between instances in a
 * static dictionary keyed by component name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using FenveRex.Extentions.BIDGUI.UserControls;
using FenveRex.Extentions.BIDGUI.Utils;
using NordeMex.ElementExtentions;
using Tallenex.Mui;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using NordeMex.Global;
using NordeMex.MepUtils;
using NordeMex.Utilities;
using System.Collections;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using ModifyModlessFormControls = FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;

namespace FenveRex.Extentions.BIDGUI.ElementViewController
{
    public class DynamicSectionBoxCreator
    {
        /// <summary>
        /// Task executor domain passed with every queued call to BoxLevelsWithSelectedElements or
        /// ResetSectionBox; the constructor replaces this default only when its modellesDomainName
        /// argument is not null, empty or whitespace.
        /// </summary>
        public String ModelessDomainName = "FenveRex.Extentions.Modeless_Task_Executor";
        /// <summary>
        /// When Modeless, each box and reset method opens its own outer transaction on _docHolder
        /// and commits it; with any other value only the sub-transaction is started and committed
        /// here.
        /// </summary>
        public FormDialogType FormDialogType = FormDialogType.Modeless;
        protected DocumentContainer _docHolder;
        protected UcBidData _bidData;
        private string checkStateSavingCode = "DynamicSectionBoxChecked";
        /// <summary>
        /// Set by CreateDynamicSectionBox from the check box; the tree and element selection
        /// handlers read it to choose between reshaping the section box and resetting it.
        /// </summary>
        protected bool _dynamicSectionBoxStatus;
        /// <summary>
        /// Read only by _bidBrowser_ElementAfterSelect, which boxes the selected elements only once
        /// this is true; nothing in this class sets it.
        /// </summary>
        public bool _isLoaded = false;
        protected CheckBox _checkBoxDynamicSectionBox;
        /// <summary>
        /// Null until CreateDynamicSectionBoxControl has run.
        /// </summary>
        public CheckBox CheckBoxDynamicSectionBox
        {
            get { return _checkBoxDynamicSectionBox; }
        }

        /// <summary>
        /// Static, so the stored check states are shared by every instance in the process and
        /// outlive each form; keys are component names from ConfigAppDomain.GetComponentName and
        /// values are the last saved Checked state.
        /// </summary>
        private static Dictionary<string, bool> _dynCheckboxpersistance;

        public static Dictionary<string, bool> DynCheckboxpersistance
        {
            // Created on first access, so callers never see null.
            get
            {
                if (_dynCheckboxpersistance == null)
                {
                    _dynCheckboxpersistance = new Dictionary<string, bool>();
                }
                return _dynCheckboxpersistance;
            }
        }


        /// <summary>
        /// Restores a saved check state for the current component. Only a stored true is applied; a
        /// missing key or a stored false leaves the check box as it is. Changing Checked from false
        /// to true raises CheckedChanged, so a restored true at once queues the box-to-levels task.
        /// Any exception, including a null check box before CreateDynamicSectionBoxControl, is
        /// swallowed.
        /// </summary>
        public void GetDynamicSectionBoxSessionValue()
        {
            try
            {
                bool checkedvalue = false;
                string domain = ConfigAppDomain.GetComponentName();
                if (DynCheckboxpersistance
                  .ContainsKey(domain))
                {
                    checkedvalue = DynCheckboxpersistance[domain];
                }
                if (checkedvalue)
                {
                    CheckBoxDynamicSectionBox.Checked = checkedvalue;
                }
            }
            catch { }
        }


        /// <summary>
        /// True when any state, ticked or not, has been stored for the current component; false
        /// when none is stored or the lookup throws.
        /// </summary>
        public bool IsDynamicSectionBoxSessionValueAvailable()
        {
            try
            {
                string domain = ConfigAppDomain.GetComponentName();
                if (DynCheckboxpersistance
                  .ContainsKey(domain))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Saves the current Checked value under the component name, overwriting an earlier entry.
        /// Called from the form-closing handler; if the check box was never created, the null
        /// access is swallowed and nothing is stored.
        /// </summary>
        public void SetDynamicSectionBoxSessionValue()
        {
            try
            {
                string domain = ConfigAppDomain.GetComponentName();
                if (DynCheckboxpersistance
                  .ContainsKey(domain))
                {
                    DynCheckboxpersistance[domain] = CheckBoxDynamicSectionBox.Checked;
                }
                else
                {
                    DynCheckboxpersistance
                      .Add(domain, CheckBoxDynamicSectionBox.Checked);
                }
            }
            catch { }
        }

        /// <summary>
        /// Section box of the view active at construction, captured once so ResetSectionBox can put
        /// it back.
        /// </summary>
        private BoundingBoxXYZ _originalBox;
        public BoundingBoxXYZ OriginalBox
        {
            get { return _originalBox; }
            set { _originalBox = value; }
        }

        /// <summary>
        /// Whether that view's clip box was switched on at construction; ResetSectionBox writes it
        /// back together with the original box.
        /// </summary>
        private bool _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE;
        public bool OriginalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE
        {
            get { return _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE; }
            set { _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE = value; }
        }

        /// <summary>
        /// The 3D view active when this object was built; only this view gets its full original box
        /// restored.
        /// </summary>
        private View3D _view3d;
        /// <summary>
        /// True when the view active at construction is not a 3D view. ResetSectionBox then does
        /// nothing, and ticking the check box unticks it again.
        /// </summary>
        public bool cantCreate = false;

        public View3D Current3DView
        {

            get
            {
                try
                {
                    // Read on every access, so it follows the view the user has switched to rather
                    // than _view3d.
                    View3D active3DView = _docHolder.CurrentProjectDocument.ActiveView as View3D;
                    // A 3D view other than the starting one is remembered once by Id, because
                    // ResetSectionBox has no saved box for it and can only cycle its clip flag.
                    // The property returns null when the active view is not 3D or when any step
                    // throws.
                    if (active3DView != null && active3DView.Id != _view3d.Id)
                    {
                        if (!_allModifiedViews.Any(x => x.Id == active3DView.Id))
                        {
                            _allModifiedViews.Add(active3DView);
                        }
                    }
                    return active3DView;
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Extra 3D views reshaped while they were active; filled by Current3DView and never
        /// cleared in this class.
        /// </summary>
        private List<View3D> _allModifiedViews = new List<View3D>();

        /// <summary>
        /// Wires this object to the data control and records the starting view; the closing hook
        /// and the rest of the setup sit in separate try blocks, so a failure in one does not stop
        /// the other.
        /// </summary>
        public DynamicSectionBoxCreator(UcBidData bidData, DocumentContainer docHolder, string modellesDomainName = "")
        {
            if (!string.IsNullOrWhiteSpace(modellesDomainName))
            {
                ModelessDomainName = modellesDomainName;
            }
            _bidData = bidData;
            _docHolder = docHolder;

            try
            {
                // Without an enclosing form, FindForm gives null, adding the handler throws, and
                // the closing hook is skipped silently.
                _bidData.FindForm().FormClosing += new FormClosingEventHandler(BidDataForm_FormClosing);
            }
            catch { }
            try
            {
                // The tree selection hook is added only after this read succeeds; if reading the
                // active view throws, neither the hook nor the original box is set.
                _view3d = _docHolder.CurrentProjectDocument.ActiveView as View3D;

                _bidData.TreeAfterSelect += new EventHandler(_bidBrowser_TreeAfterSelect);

                if (_view3d == null)
                {
                    cantCreate = true;
                }
                else
                {
                    cantCreate = false;
                    if (_originalBox == null)
                    {
                        // Snapshot taken before any change, so a later reset returns the view to
                        // its state at construction.
                        _originalBox = BoundingBoxUtils.GetSectionBox(_view3d);
                        _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE = ParameterUtils.GetParameterValueAsBooleanNotNullable(_view3d, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE);
                    }
                }
            }
            catch { }
        }


        /// <summary>
        /// Builds the check box and places it in cell (0,0) of the dynamic table panel. The
        /// CheckedChanged handler is attached before the saved session state is applied, so a
        /// stored true immediately triggers the box. Must run before any member that reads the
        /// check box; with no data control it does nothing.
        /// </summary>
        public virtual void CreateDynamicSectionBoxControl()
        {
            if (_bidData != null)
            {
                try
                {
                    // Layout is suspended while the control is configured and added, then resumed
                    // and forced once.
                    _bidData.tableLayoutPanelDynamic.SuspendLayout();


                    _checkBoxDynamicSectionBox = new CheckBox();
                    _checkBoxDynamicSectionBox.Name = "checkBoxDynamicSectionBox";
                    _checkBoxDynamicSectionBox.Text = Localization.GetString("checkBoxDynamicSectionBox");
                    _checkBoxDynamicSectionBox.AutoSize = true;
                    _checkBoxDynamicSectionBox.Anchor = AnchorStyles.Left;
                    _checkBoxDynamicSectionBox.BringToFront();
                    _checkBoxDynamicSectionBox.CheckedChanged += new EventHandler(checkBoxDynamicSectionBox_CheckedChanged);

                    _bidData.tableLayoutPanelDynamic.Controls.Add(_checkBoxDynamicSectionBox, 0, 0);


                    _bidData.tableLayoutPanelDynamic.ResumeLayout();
                    _bidData.tableLayoutPanelDynamic.PerformLayout();

                    GetDynamicSectionBoxSessionValue();
                }
                catch { }
            }
        }
        /// <summary>
        /// Fits the vertical range of the active 3D view's section box to the levels of the
        /// elements in the data grid rows, keeping the box's plan extent. Levels come from
        /// LevelUtils.GetLevel for each row element; when no row element has a level, the view is
        /// left unchanged. Exceptions are swallowed.
        /// </summary>
        public virtual void BoxLevelsWithSelectedElements()
        {

            // The outer transaction is opened before any work; all the box methods use the same
            // localized name for it.
            if (FormDialogType == FormDialogType.Modeless)
            {
                _docHolder.StartTransaction(Localization.GetString("menuItemUnhideHiddenElements"));
            }

            try
            {
                // Every level in the project document, needed to find the level just above the
                // selection.
                FilteredElementCollector levelCollector1 = new FilteredElementCollector(_docHolder.CurrentProjectDocument);
                ICollection<Element> collection1 = levelCollector1
                    .OfClass(typeof(Autodesk.Revit.DB.Level))
                    .ToElements();

                if (collection1 != null && collection1.Count > 0)
                {

                    List<Autodesk.Revit.DB.Level> alllevels = new List<Autodesk.Revit.DB.Level>();

                    foreach (Autodesk.Revit.DB.Level level in collection1)
                    {
                        if (level != null)
                        {
                            alllevels.Add(level);
                        }
                    }

                    if ((alllevels != null) && (collection1.Count > 0))
                    {
                        // Sorted by ProjectElevation, which Revit reports in internal units
                        // (feet), so the next higher level can be found.
                        alllevels = alllevels
                         .OrderBy(level => level.ProjectElevation)
                         .ToList();

                        List<Autodesk.Revit.DB.Level> selectedelevation = new List<Autodesk.Revit.DB.Level>();
                        // Elements behind the grid rows supply the levels; null elements and
                        // elements with no level add nothing.
                        List<Element> selectedrows = BidDataUtils.GetGridViewRowsElements(_bidData.dataGridView);
                        if (selectedrows != null && selectedrows.Count > 0)
                        {
                            foreach (Element ee in selectedrows)
                            {
                                if (ee != null)
                                {
                                    Autodesk.Revit.DB.Level level1 = LevelUtils.GetLevel(ee);
                                    if (level1 != null)
                                    {
                                        selectedelevation.Add(level1);
                                    }
                                }
                            }
                        }


                        if (selectedelevation != null && selectedelevation.Count > 0)
                        {
                            // Reading Current3DView also records the active view in
                            // _allModifiedViews when it is not the starting view.
                            View3D view3D = Current3DView;
                            if (view3D != null)
                            {
                                _docHolder.StartSubTransaction();
                                // The clip box is switched off, the document regenerated and the
                                // flag switched on again, so the view's clip box is active before
                                // its bounds are rewritten.
                                ParameterUtils.SetParameterValue(view3D, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, false);

                                DocumentRefreshUtils.RegenerateDocument(view3D.Document);

                                ParameterUtils.SetParameterValue(view3D, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, true);

                                // After sorting, the first entry is the lowest selected level and
                                // the last is the highest; several elements on one level only
                                // repeat an entry and change neither end.
                                selectedelevation = selectedelevation
                                .OrderBy(level => level.ProjectElevation)
                                .ToList();

                                if (selectedelevation.Count() == 0)
                                {
                                    selectedelevation = alllevels;
                                }

                                double minSelected = selectedelevation.ElementAt(0).ProjectElevation;
                                double maxSelected = selectedelevation.ElementAt(selectedelevation.Count() - 1).ProjectElevation;

                                // The top of the box is the first level above the highest selected
                                // one. For levels at 0, 10 and 20 with only 10 selected, the box
                                // runs from 9 to 19. With nothing above, 100 is used instead, so
                                // selecting 20 gives 19 to 99. From 100 up, the top is 100 above
                                // the highest selected level.
                                var nextlevels = alllevels.Where(level => level.ProjectElevation > maxSelected);
                                double minHigherthenMaxSelected = 0d;
                                if (nextlevels.Count() > 0)
                                {
                                    minHigherthenMaxSelected = nextlevels.Min(level => level.ProjectElevation);
                                }
                                else
                                {
                                    minHigherthenMaxSelected = maxSelected < 100d ? 100d : maxSelected + 100d;
                                }

                                // Both ends are lowered by 1. With levels at 0, 10, 30 and 40 and
                                // selected levels 10 and 30, min becomes 9, and the next level
                                // above 30 is 40, so the box spans 9 to 39.
                                minSelected = minSelected - 1D;
                                minHigherthenMaxSelected = minHigherthenMaxSelected - 1D;

                                // The current box supplies X and Y, so only the height of the box
                                // changes.
                                BoundingBoxXYZ currentBox = BoundingBoxUtils.GetSectionBox(view3D);

                                SetSectionBox(currentBox, new XYZ(currentBox.Min.X, currentBox.Min.Y, minSelected),
                                    new XYZ(currentBox.Max.X, currentBox.Max.Y, minHigherthenMaxSelected));


                                // Writes the reshaped box back to the view.
                                BoundingBoxUtils.SetSectionBox(ref view3D, currentBox);

                                _docHolder.CommitSubTransaction();
                                // Regeneration and refresh follow the sub-transaction commit so
                                // the new box is drawn.
                                _docHolder.RegenerateWithRefreshActiveView();

                                if (FormDialogType == FormDialogType.Modeless)
                                {
                                    _docHolder.CommitTransaction();
                                }
                            }

                        }
                    }
                }
            }
            catch { }
            finally
            {
                // Runs on every path, including early exits where no level was found and swallowed
                // exceptions, calling both commit methods with true even when they were already
                // committed above.
                _docHolder.CommitSubTransaction(true);
                if (FormDialogType == FormDialogType.Modeless)
                {
                    _docHolder.CommitTransaction(true);
                }
            }
        }


        /// <summary>
        /// Same vertical fit as BoxLevelsWithSelectedElements for one element, without first
        /// cycling the clip flag. Unlike that method, its finally block closes only the outer
        /// transaction.
        /// </summary>
        public void BoxLevelsWithSelectedElement(Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.Document document)
        {

            if (FormDialogType == FormDialogType.Modeless)
            {
                _docHolder.StartTransaction(Localization.GetString("menuItemUnhideHiddenElements"));
            }

            try
            {
                FilteredElementCollector levelCollector1 = new FilteredElementCollector(_docHolder.CurrentProjectDocument);
                ICollection<Element> collection1 = levelCollector1
                    .OfClass(typeof(Autodesk.Revit.DB.Level))
                    .ToElements();

                if (collection1 != null && collection1.Count > 0)
                {

                    List<Autodesk.Revit.DB.Level> alllevels = new List<Autodesk.Revit.DB.Level>();

                    foreach (Autodesk.Revit.DB.Level level in collection1)
                    {
                        if (level != null)
                        {
                            alllevels.Add(level);
                        }
                    }

                    // Nothing happens without at least one level in the project.
                    if ((alllevels != null) && (alllevels.Count > 0))
                    {
                        alllevels = alllevels
                         .OrderBy(level => level.ProjectElevation)
                         .ToList();

                        List<Autodesk.Revit.DB.Level> selectedelevation = new List<Autodesk.Revit.DB.Level>();
                        if (elem != null)
                        {
                            // A null element or one with no level leaves the list empty, which the
                            // fallback below widens to all levels.
                            Autodesk.Revit.DB.Level level1 = LevelUtils.GetLevel(elem);
                            if (level1 != null)
                            {
                                selectedelevation.Add(level1);
                            }
                        }

                        View3D view3D = Current3DView;
                        if (view3D != null)
                        {
                            _docHolder.StartSubTransaction();
                            selectedelevation = selectedelevation
                            .OrderBy(level => level.ProjectElevation)
                            .ToList();

                            // If the element has no level, the box spans all levels. It runs from
                            // the lowest level minus 1 to 99 above zero, or to 99 above the highest
                            // level when that is 100 or more, because nothing lies above it.
                            if (selectedelevation == null || (selectedelevation != null && selectedelevation.Count() == 0))
                            {
                                selectedelevation = alllevels;
                            }

                            // For a single level, min and max are equal: an element on the level
                            // at 12 among levels at 3, 12 and 25 gives a box from 11 to 24.
                            double minSelected = selectedelevation.ElementAt(0).ProjectElevation;
                            double maxSelected = selectedelevation.ElementAt(selectedelevation.Count() - 1).ProjectElevation;

                            var nextlevels = alllevels.Where(level => level.ProjectElevation > maxSelected);
                            double minHigherthenMaxSelected = 0d;
                            if (nextlevels.Count() > 0)
                            {
                                minHigherthenMaxSelected = nextlevels.Min(level => level.ProjectElevation);
                            }
                            else
                            {
                                minHigherthenMaxSelected = maxSelected < 100d ? 100d : maxSelected + 100d;
                            }

                            minSelected = minSelected - 1D;
                            minHigherthenMaxSelected = minHigherthenMaxSelected - 1D;

                            // X and Y come from the current box; only Z is replaced.
                            BoundingBoxXYZ currentBox = BoundingBoxUtils.GetSectionBox(view3D);

                            SetSectionBox(currentBox, new XYZ(currentBox.Min.X, currentBox.Min.Y, minSelected),
                                new XYZ(currentBox.Max.X, currentBox.Max.Y, minHigherthenMaxSelected));


                            BoundingBoxUtils.SetSectionBox(ref view3D, currentBox);

                            _docHolder.CommitSubTransaction();
                            _docHolder.RegenerateWithRefreshActiveView();
                            if (FormDialogType == FormDialogType.Modeless)
                            {
                                _docHolder.CommitTransaction();
                            }


                        }
                    }
                }
            }
            catch { }
            finally
            {
                if (FormDialogType == FormDialogType.Modeless)
                {
                    _docHolder.CommitTransaction(true);
                }
            }
        }


        /// <summary>
        /// Changes the given box in place and turns it on. When it has a transform, each point
        /// keeps its X and Y as passed, and through GetXYZWithZ takes the Z of that point mapped
        /// into the box's own frame by the inverse transform: a transform whose origin sits at Z 5
        /// turns a world Z of 9 into 4. Failures are swallowed, which can leave the box half
        /// changed.
        /// </summary>
        private void SetSectionBox(BoundingBoxXYZ currentBox, XYZ min, XYZ max)
        {
            try
            {
                if (currentBox != null)
                {
                    if (currentBox.Transform != null)
                    {
                        currentBox.Min = min.GetXYZWithZ(currentBox.Transform.Inverse.OfPoint(min).Z);
                        currentBox.Max = max.GetXYZWithZ(currentBox.Transform.Inverse.OfPoint(max).Z);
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
        /// Fits the section box around the combined extent of the given elements rather than their
        /// levels, widened in plan. Null elements and elements without a bounding box are ignored;
        /// if none remains, or the corners lie within 0.1 of each other, the box is left as it is,
        /// but the sub-transaction is still committed and the elements are still shown.
        /// </summary>
        public void BoxLevelsWithSelectedElement222(List<Element> elements, Autodesk.Revit.DB.Document document)
        {
            if (FormDialogType == FormDialogType.Modeless)
            {
                _docHolder.StartTransaction(Localization.GetString("menuItemUnhideHiddenElements"));
            }
            try
            {
                View3D view3D = Current3DView;
                if (view3D != null)
                {
                    _docHolder.StartSubTransaction();

                    if (elements != null && elements.Count > 0)
                    {
                        Outline outline = null;
                        // The first usable bounding box seeds the outline, and each later one adds
                        // its two corners, so the outline grows to enclose them all.
                        foreach (Element ee in elements)
                        {
                            if (ee != null)
                            {
                                BoundingBoxXYZ boundingBox = BoundingBoxUtils.GetBoundingBox(ee);
                                if (boundingBox != null)
                                {
                                    if (outline == null)
                                    {
                                        outline = new Outline(boundingBox.Min, boundingBox.Max);
                                    }
                                    else
                                    {
                                        outline.AddPoint(boundingBox.Min);
                                        outline.AddPoint(boundingBox.Max);
                                    }
                                }
                            }
                        }
                        if (outline != null)
                        {
                            XYZ min = outline.MinimumPoint;
                            XYZ max = outline.MaximumPoint;

                            // Flat selections get headroom: a pipe from Z 10 to 10.5 is 0.5 high,
                            // so the range becomes 9 to 11.5. A height from 3 up to, but not
                            // including, 4 is used as it is.
                            if (Math.Abs(min.Z - max.Z) < 3d)
                            {
                                min = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, outline.MinimumPoint.Z - 1D);
                                max = new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z + 1D);
                            }
                            // This test uses the raw outline, as the one above. When it passes,
                            // the corners are taken again from the raw outline, and the top is
                            // lowered by 0.5.
                            if (Math.Abs(outline.MinimumPoint.Z - outline.MaximumPoint.Z) >= 4d)
                            {
                                min = new XYZ(outline.MinimumPoint.X, outline.MinimumPoint.Y, outline.MinimumPoint.Z);
                                max = new XYZ(outline.MaximumPoint.X, outline.MaximumPoint.Y, outline.MaximumPoint.Z - 0.5);
                            }


                            // Skips a box so small that its diagonal is 0.1 or less.
                            if (min.DistanceTo(max) > 0.1)
                            {
                                XYZ p1 = min;
                                XYZ p2 = max;

                                XYZ vector1 = p1.GetVector(p2);
                                vector1.AngleTo(XYZ.BasisZ);
                                // p3 differs from p1 only in Y and p4 only in X, so the vectors
                                // taken toward them follow the box's Y and X directions; their Z
                                // is zeroed before Expand3 receives them with 5.
                                XYZ p3 = new XYZ(p1.X, p2.Y, p1.Z);
                                XYZ vector2 = p1.GetVector(p3);

                                XYZ p4 = new XYZ(p2.X, p1.Y, p1.Z);
                                XYZ vector3 = p1.GetVector(p4);

                                vector2 = vector2.GetXYZWithZ(0);
                                vector3 = vector3.GetXYZWithZ(0);

                                BoundingBoxXYZ maximalBoundingBoxXYZ = new BoundingBoxXYZ() { Min = p1, Max = p2, Enabled = true };
                                BoundingBoxUtils.Expand3(maximalBoundingBoxXYZ, vector2, vector3, 5);

                                // Only the plan corners are taken from the expanded box; Z is
                                // reset to the range found above, so the expansion never changes
                                // the height.
                                p1 = maximalBoundingBoxXYZ.Min;
                                p2 = maximalBoundingBoxXYZ.Max;
                                p1 = p1.GetXYZWithZ(min.Z);
                                p2 = p2.GetXYZWithZ(max.Z);


                                BoundingBoxXYZ currentBox = new BoundingBoxXYZ() { Min = p1, Max = p2, Enabled = true };
                                // The new box still passes through SetSectionBox, so its Z goes
                                // through the same frame mapping as in the level-based methods.
                                SetSectionBox(currentBox, p1, p2);


                                BoundingBoxUtils.SetSectionBox(ref view3D, currentBox);
                            }
                        }
                    }
                    // Committed even when no box was set, so on this path the sub-transaction
                    // opened above is always closed.
                    _docHolder.CommitSubTransaction();
                    _docHolder.RegenerateWithRefreshActiveView();
                    // The elements are shown only after the box is committed and the view
                    // refreshed.
                    ViewUtils.ShowElements(elements);

                    if (FormDialogType == FormDialogType.Modeless)
                    {
                        _docHolder.CommitTransaction();
                    }
                }
            }
            catch { }
            finally
            {
                if (FormDialogType == FormDialogType.Modeless)
                {
                    _docHolder.CommitTransaction(true);
                }
            }
        }


        /// <summary>
        /// Sets a 6 by 6 plan box centred on point, spanning from the level found for point.Z up to
        /// the next level. If LevelUtils.GetLevelByElevation gives null, the exception is swallowed
        /// and no box is set. After the commit, host, when given, is shown and selected.
        /// </summary>
        public void BoxLevelsAndPointWithSelectedElement(List<Element> elements, Autodesk.Revit.DB.Element host, XYZ point, Autodesk.Revit.DB.Document document)
        {
            if (FormDialogType == FormDialogType.Modeless)
            {
                _docHolder.StartTransaction(Localization.GetString("menuItemUnhideHiddenElements"));
            }
            try
            {
                View3D view3D = Current3DView;
                if (view3D != null)
                {
                    _docHolder.StartSubTransaction();

                    // Vertical range: from 1 below the level found for point.Z to 1 below the next
                    // higher level, or 99 if there is none (99 above the level when it is 100 or more).
                    Autodesk.Revit.DB.Level levelm = LevelUtils.GetLevelByElevation(point.Z, false, document, true);
                    // One level gives both ends, so the range runs from that level up to the next
                    // one above it.
                    double minSelected = levelm.ProjectElevation;
                    double maxSelected = levelm.ProjectElevation;

                    var nextlevels = LevelUtils.GetAllLevels(document).Where(level => level.ProjectElevation > maxSelected);
                    double minHigherthenMaxSelected = 0d;
                    if (nextlevels.Count() > 0)
                    {
                        minHigherthenMaxSelected = nextlevels.Min(level => level.ProjectElevation);
                    }
                    else
                    {
                        minHigherthenMaxSelected = maxSelected < 100d ? 100d : maxSelected + 100d;
                    }

                    // If the level found for a point at (10, 20, 12) is the one at 10, with
                    // another at 20, the box spans Z 9 to 19, X 7 to 13 and Y 17 to 23.
                    minSelected = minSelected - 1D;
                    minHigherthenMaxSelected = minHigherthenMaxSelected - 1D;

                    // p1 is offset by +3 in X and Y and p2 by −3, while p1 gets the low Z and p2
                    // the high Z, so neither is a true corner; Min is therefore built component by
                    // component.
                    XYZ p1 = point + XYZ.BasisX * 3 + XYZ.BasisY * 3;
                    XYZ p2 = point + XYZ.BasisX.Negate() * 3 + XYZ.BasisY.Negate() * 3;

                    p1 = p1.GetXYZWithZ(minSelected);
                    p2 = p2.GetXYZWithZ(minHigherthenMaxSelected);

                    BoundingBoxXYZ currentBox = new BoundingBoxXYZ() { Min = new XYZ(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Min(p1.Z, p2.Z)), Max = p1.GetXYZMax(p2), Enabled = true };

                    // This box is written straight to the view without SetSectionBox, so no frame
                    // mapping is applied.
                    BoundingBoxUtils.SetSectionBox(ref view3D, currentBox);

                    _docHolder.CommitSubTransaction();
                    _docHolder.RegenerateWithRefreshActiveView();

                    if (host != null)
                    {
                        List<Element> list = new List<Element>();
                        list.Add(host);
                        ViewUtils.ShowAndSelectElements(list);
                    }

                    if (FormDialogType == FormDialogType.Modeless)
                    {
                        _docHolder.CommitTransaction();
                    }
                }

            }
            catch { }
            finally
            {
                if (FormDialogType == FormDialogType.Modeless)
                {
                    _docHolder.CommitTransaction(true);
                }
            }
        }

        /// <summary>
        /// Puts the starting view back to its captured box and clip flag. For every other 3D view
        /// that was reshaped, it switches the clip box off, regenerates, and switches it on again;
        /// the bounds of those views are not restored. Nothing runs when the starting view was not
        /// 3D.
        /// </summary>
        public virtual void ResetSectionBox()
        {
            try
            {
                if (!cantCreate)
                {
                    if (FormDialogType == FormDialogType.Modeless)
                    {

                        _docHolder.StartTransaction(Localization.GetString("menuItemUnhideHiddenElements"));
                    }
                    _docHolder.StartSubTransaction();
                    if (_view3d != null && _originalBox != null)
                    {
                        BoundingBoxUtils.SetSectionBox(ref _view3d, _originalBox);
                        ParameterUtils.SetParameterValue(_view3d, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, _originalBox_VIEWER_MODEL_CLIP_BOX_ACTIVE);
                    }
                    if (_allModifiedViews != null && _allModifiedViews.Count > 0)
                    {
                        try
                        {
                            _allModifiedViews.ForEach(x => ParameterUtils.SetParameterValue(x, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, false));
                            _docHolder.RegenerateDocument();
                            _allModifiedViews.ForEach(x => ParameterUtils.SetParameterValue(x, BuiltInParameter.VIEWER_MODEL_CLIP_BOX_ACTIVE, true));
                        }
                        catch { }
                    }
                    _docHolder.CommitSubTransaction();
                    _docHolder.RegenerateWithRefreshActiveView();
                    if (FormDialogType == FormDialogType.Modeless)
                    {
                        _docHolder.CommitTransaction();
                    }
                }

            }
            catch { }
            finally
            {
                if (FormDialogType == FormDialogType.Modeless)
                {
                    _docHolder.CommitTransaction(true);
                }
            }
        }

        #region " Controls event handlers "


        /// <summary>
        /// Every toggle, whether by the user or by code, goes to CreateDynamicSectionBox.
        /// </summary>
        public virtual void checkBoxDynamicSectionBox_CheckedChanged(object sender, EventArgs e)
        {
            CreateDynamicSectionBox();
        
        }

        /// <summary>
        /// When ticked, records the on state and queues BoxLevelsWithSelectedElements, unless the
        /// tree has no nodes, in which case the box is unticked. When unticked, records the off
        /// state and queues ResetSectionBox. Setting Checked to false inside this method raises
        /// CheckedChanged again, so the unticked branch also runs on that path.
        /// </summary>
        public virtual void CreateDynamicSectionBox()
        {
            try
            {
                
                if (_checkBoxDynamicSectionBox != null)
                {
                    if (_checkBoxDynamicSectionBox.Checked)
                    {
                        if (cantCreate)
                        {
                            _checkBoxDynamicSectionBox.Checked = false;
                        }
                        _dynamicSectionBoxStatus = true;
                        try
                        {
                            // With an empty tree there are no rows to box, so the tick is undone;
                            // the re-entered handler then clears the status set just above and
                            // queues a reset.
                            if (_bidData != null && _bidData.treeView != null && _bidData.treeView.Nodes != null && _bidData.treeView.Nodes.Count == 0)
							{
								_checkBoxDynamicSectionBox.Checked = false;
							}
							else
							{
								// Queued through the task executor under ModelessDomainName rather
								// than called directly.
								ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => BoxLevelsWithSelectedElements(), ModelessDomainName);
                            }
						}
						catch { }
					}
                    else
                    {
                        _dynamicSectionBoxStatus = false;
                        ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => ResetSectionBox(), ModelessDomainName);
                    }
                }
            }
            catch { }
        }
        #endregion

        #region " Form event handlers"

        /// <summary>
        /// Each tree selection refits the box to the new grid rows while the feature is on, and
        /// otherwise resets the view.
        /// </summary>
        public virtual void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            try
            {
                if (_dynamicSectionBoxStatus)
                {
                    ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() =>
                    {
                        BoxLevelsWithSelectedElements();
                    }, ModelessDomainName);
                }
                else
                {
                    ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => ResetSectionBox(), ModelessDomainName);
                }
            }
            catch { }
        }
        /// <summary>
        /// Boxes the given elements while the feature is on and _isLoaded is true; while off, it
        /// queues a reset even before loading. Unlike the other handlers, it calls
        /// BoxLevelsWithSelectedElement222 directly rather than through the task executor.
        /// </summary>
        public virtual void _bidBrowser_ElementAfterSelect(List<Element> elements)
        {
            try
            {
                if (_dynamicSectionBoxStatus)
                {

                    if (_isLoaded)
                    {
                        try
                        {
                            // Elements for which IsElementLinked is true are removed from the
                            // caller's own list, so the caller sees the shortened list; a failure
                            // here still lets the box be built.
                            elements.RemoveAll(x => x.IsElementLinked(_docHolder.CurrentProjectDocument));
                        }
                        catch { }
                        BoxLevelsWithSelectedElement222(elements, _docHolder.CurrentProjectDocument);
                    }
                }
                else
                {
                    ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => ResetSectionBox(), ModelessDomainName);
                }
            }
            catch { }
        }

        /// <summary>
        /// Saves the check state only when the form closed with OK or the dialog type is Modeless,
        /// then always queues a reset so the view goes back to its starting box. The two steps sit
        /// in separate try blocks, so a failed save does not stop the reset.
        /// </summary>
        private void BidDataForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if ((sender as System.Windows.Forms.Form).DialogResult == DialogResult.OK || FormDialogType == FormDialogType.Modeless)
                {
                    try
                    {
                        SetDynamicSectionBoxSessionValue();
                    }
                    catch { }
                }
            }
            catch { }
            try
            {
                ModifyModlessFormControls.TaskExecutor.ExecuteTaskModalOrModless(() => ResetSectionBox(), ModelessDomainName);
            }
            catch { }
        }
        #endregion
    }
}
