/*
 * Holds the settings of a grid of air-terminal instances in a Revit space or on a wall, and runs
 * the modal dialog that edits them. Settings start from the field initializers, and the wall
 * constructor may overwrite them with the space or wall defaults from the template.
 * PromptUserToUpdateParameters places a temporary origin marker, then loops over the dialog:
 * CreateRuleParameterSet turns the fields into named rows, and UpdateFromRuleParameters reads
 * those rows back by the same names. Apply and the Grow path push the values to the grid through
 * the manager and copy the recalculated values back with UpdateFromVirtualGrid. The Apply handler
 * depends on the static document and the manager that the prompt stores first, and
 * SaveVirtualGridDefaults writes a subset back to the template defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using System.Data;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using FenveRex.UnitUtilities;
using Autodesk.Revit.DB.Electrical;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common.Forms;
using System.Windows.Forms;
using static NordeMex.ElementUtils.SelectionFilter;
using NordeMex.Geometry;
using FenveRex.Extentions.BID.WallJoins.Enums;
using System.Xml.Serialization;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Grid settings edited in the diffuser-grid dialog. Public fields and non-ignored properties
    /// are XML-serialized. Lengths are in Revit internal feet, so 13.1233... ft is 4 m and
    /// 5.9055... ft is 1.8 m.
    /// </summary>
    public class VirtualGridInfo
    {
        /// <summary>
        /// Set by CreateRuleParameterSet from a parameter of the grid family symbol, only when that
        /// value is not blank. Otherwise it keeps its previous value, which is null until one is
        /// found.
        /// </summary>
        public string ThrowParameterName;
        /// <summary>
        /// Filled the same way as ThrowParameterName, but only while rows are built for a supply
        /// grid. Return grids never change it.
        /// </summary>
        public string CalculatedThrowParameterName;

        /// <summary>
        /// Starts as a fresh instance, so a grid built with the parameterless constructor still has
        /// a defaults object to save. InitalizeDefaults replaces it with the template object, which
        /// may be null. SaveVirtualGridDefaults then does nothing.
        /// </summary>
        VirtualGridInfoDefaults _defaults = new VirtualGridInfoDefaults();

        /// <summary>
        /// Defaults are loaded from and saved to the document template, so they are not written
        /// with the grid XML.
        /// </summary>
        [XmlIgnore]
        public VirtualGridInfoDefaults Defaults
        {
            get { return _defaults; }
            set { _defaults = value; }
        }
        /// <summary>
        /// Starts as Return. CreateRuleParameterSet overwrites it from the grid family symbol each
        /// time it builds rows. Both read-back methods choose the supply-only values by this field,
        /// so the rows must be built before they are read back.
        /// </summary>
        VirtualGridType gridType = VirtualGridType.Return;

        public VirtualGridType GridType
        {
            get { return gridType; }
            set { gridType = value; }
        }

        /// <summary>
        /// Not shown in the dialog. Only UpdateFromVirtualGrid or a direct set changes it.
        /// </summary>
        bool use_Predefined_Number = true;
        public bool Use_Predefined_Number
        {
            get { return use_Predefined_Number; }
            set { use_Predefined_Number = value; }
        }
        /// <summary>
        /// 4 m in internal feet. No dialog row shows it. UpdateFromVirtualGrid copies it from the
        /// grid after a recalculation.
        /// </summary>
        double spacing = 13.123359580039999; //13.12;
        /// <summary>
        /// Serializable copies of the grid axes and origin. The XmlIgnore properties below convert
        /// to and from Revit XYZ through these fields.
        /// </summary>
        public FenveRex.Extentions.Serialization.XYZ xVec;
        /// <summary>
        /// Like xVec, this must be assigned before YVec is read.
        /// </summary>
        public FenveRex.Extentions.Serialization.XYZ yVec;
        /// <summary>
        /// For grids that are not wall-based, the Z of this point is replaced with
        /// Diffuser_Elevation before every push to the grid, so only X and Y come from elsewhere.
        /// </summary>
        public FenveRex.Extentions.Serialization.XYZ origin;

        /// <summary>
        /// Each getter reads its backing field, so the field must be assigned before the first
        /// read. Each setter stores a new serializable copy, not the Revit object.
        /// </summary>
        [XmlIgnore] 
        public Autodesk.Revit.DB.XYZ Origin
        {
            get { return origin.GetXYZ(); }
            set { origin = new FenveRex.Extentions.Serialization.XYZ(value); }
        }
        [XmlIgnore] 
        public XYZ XVec
        {
            // RotatePlacementFs turns the origin marker so that its hand direction matches this
            // axis.
            get { return xVec.GetXYZ(); }
            set { xVec = new FenveRex.Extentions.Serialization.XYZ(value); }
        }
        [XmlIgnore] 
        public XYZ YVec
        {
            get { return yVec.GetXYZ(); }
            set { yVec = new FenveRex.Extentions.Serialization.XYZ(value); }
        }

        /// <summary>
        /// Two separate elevations. This one is what SaveVirtualGridDefaults writes to the
        /// template. diffuser_Elevation below is the elevation the grid is placed at. Both start at
        /// 1.8 m.
        /// </summary>
        double defaultDiffuser_Elevation = 5.905511811018; // 1.8;
        double diffuser_Elevation = 5.905511811018; //1.8;
        /// <summary>
        /// For a return grid it is not edited on its own: both read-back methods set it equal to
        /// Diffuser_Elevation.
        /// </summary>
        double calculation_Elevation = 5.905511811018;// 1.8;
        /// <summary>
        /// 0.05 m in internal feet, used as the rounding step for the distances. InitalizeDefaults
        /// may replace it with the template value.
        /// </summary>
        double distances_Round_To = 0.1640419947505; //0.05;

        public double DefaultDiffuser_Elevation
        {
            get { return defaultDiffuser_Elevation; }
            set { defaultDiffuser_Elevation = value; }
        }

        /// <summary>
        /// Shown as the real X and Y distance rows with extra flags. Neither
        /// UpdateFromRuleParameters nor UpdateFromVirtualGrid assigns them, so they keep what a
        /// caller or the XML sets.
        /// </summary>
        public double Dx_True { get; set; }
        public double Sy_True { get; set; }



        /// <summary>
        /// Filled from the grid by UpdateFromVirtualGrid and shown as read-only integer rows. The
        /// dialog never reads them back.
        /// </summary>
        public int X_Number_True
        {
            get { return x_Number_True; }
            set { x_Number_True = value; }
        }
        public int Y_Number_True
        {
            get { return y_Number_True; }
            set { y_Number_True = value; }
        }

        /// <summary>
        /// X_Start, X_End, Y_Start and Y_End are shown as dialog rows with extra flags. No
        /// read-back method in this class assigns them.
        /// </summary>
        public double X_Start
        {
            get { return x_Start; }
            set { x_Start = value; }
        }
        public double X_End
        {
            get { return x_End; }
            set { x_End = value; }
        }
        public double Y_Start
        {
            get { return y_Start; }
            set { y_Start = value; }
        }
        public double Y_End
        {
            get { return y_End; }
            set { y_End = value; }
        }



        /// <summary>
        /// 0.2 m/s in internal feet per second. CreateRuleParameterSet writes this same literal
        /// back for return grids, so the two values must be changed together.
        /// </summary>
        public double Air_Speed_in_Space = 0.6561679790033333; //0.2;

        /// <summary>
        /// 12 m in internal feet. The Length row is captioned as the X direction and the Width row
        /// as the Y direction.
        /// </summary>
        double width = 39.37007874012; //12;
        double length = 39.37007874012;  //12;
        /// <summary>
        /// When true, the Distance_X and Distance_Y rows are built read-only. The SwitchPoints exit
        /// of the dialog inverts the row that holds this flag.
        /// </summary>
        bool calculate_Array_Distance = false;

        public bool Calculate_Array_Distance
        {
            get { return calculate_Array_Distance; }
            set { calculate_Array_Distance = value; }
        }
        /// <summary>
        /// Read from the dialog and copied from the grid only for supply grids. For return grids it
        /// keeps its last value.
        /// </summary>
        double _throw = 0;
        bool orCU = false;
        public bool OrCU
        {
            get { return orCU; }
            set { orCU = value; }
        }
        public double Spacing
        {
            get { return spacing; }
            set { spacing = value; }
        }
        /// <summary>
        /// 0.05 m in internal feet. InitalizeDefaults may replace it from the template, and
        /// SaveVirtualGridDefaults writes it back.
        /// </summary>
        double min_Distance_From_Wall = 0.1640419947505; //0.05;
        /// <summary>
        /// Offsets from the origin in the X and Y directions, edited in the placement rows. Both
        /// start at 0.
        /// </summary>
        double default_X = 0; //0;
        double default_Y = 0; //0;

        /// <summary>
        /// Counts computed by the grid. They start at 0 until UpdateFromVirtualGrid copies them in.
        /// </summary>
        int x_Number_True = 0;
        int y_Number_True = 0;

        double x_Start = 0;
        double x_End = 0;
        double y_Start = 0;
        double y_End = 0;
        double _offset = 0; //0;
        /// <summary>
        /// The mirror X and mirror Y checkboxes of the dialog.
        /// </summary>
        bool reverse_X = false;
        bool reverse_Y = false;
        bool middle_X = false;
        bool middle_Y = false;
        double _calculated_Throw = 0;

        public double Throw
        {
            get { return _throw; }
            set { _throw = value; }
        }

        public double Diffuser_Elevation
        {
            get { return diffuser_Elevation; }
            set { diffuser_Elevation = value; }
        }
        public double Calculation_Elevation
        {
            get { return calculation_Elevation; }
            set { calculation_Elevation = value; }
        }
        public double Distances_Round_To
        {
            get { return distances_Round_To; }
            set { distances_Round_To = value; }
        }
        public double Width
        {
            get { return width; }
            set { width = value; }
        }
        public double Length
        {
            get { return length; }
            set { length = value; }
        }
        public double Min_Distance_From_Wall
        {
            get { return min_Distance_From_Wall; }
            set { min_Distance_From_Wall = value; }
        }
        public double Default_X
        {
            get { return default_X; }
            set { default_X = value; }
        }
        public double Default_Y
        {
            get { return default_Y; }
            set { default_Y = value; }
        }
        /// <summary>
        /// Requested counts per direction, starting at 2. They are editable integer rows that are
        /// read back with the current value as the fallback.
        /// </summary>
        int number_X = 2;
        int number_Y = 2;
        public int Number_X
        {
            get { return number_X; }
            set { number_X = value; }
        }
        public int Number_Y
        {
            get { return number_Y; }
            set { number_Y = value; }
        }
        public double Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }
        public double Calculated_Throw
        {
            get { return _calculated_Throw; }
            set { _calculated_Throw = value; }
        }
        public bool Middle_X
        {
            get { return middle_X; }
            set { middle_X = value; }
        }
        public bool Middle_Y
        {
            get { return middle_Y; }
            set { middle_Y = value; }
        }
        public bool Reverse_Y
        {
            get { return reverse_Y; }
            set { reverse_Y = value; }
        }
        public bool Reverse_X
        {
            get { return reverse_X; }
            set { reverse_X = value; }
        }
        /// <summary>
        /// Indicates whether the grid is based on wall.
        /// </summary>
        public bool WallBased { get; set; }
        /// <summary>
        /// Gets or sets the wall end type.
        /// </summary>
        public WallEndType WallEnd
        {
            get { return wallEnd; }
            set { wallEnd = value; }
        }
        /// <summary>
        /// Gets or sets the id of the reference plane which is used for replacing of the Virtual grid.
        /// </summary>
        public int ReferencePlaneId
        {
            get { return referencePlaneId; }
            set { referencePlaneId = value; }
        }
        /// <summary>
        /// If set to true then the Virtual grid based on face should be replaced with floor based Virtual grid while updating.
        /// </summary>
        public bool FaceBasedReplaceWithFloor { get; set; }

        public double Distance_Y
        {
            get { return distance_Y; }
            set { distance_Y = value; }
        }
        public double Distance_X
        {
            get { return distance_X; }
            set { distance_X = value; }
        }
        public int WallId
        {
            get { return _wallId; }
            set { _wallId = value; }
        }
        /// <summary>
        /// -1 until the wall constructor or the Grow path sets it from the id of a wall.
        /// </summary>
        int _wallId = -1;
        /// <summary>
        /// Both start at 4 m. InitalizeDefaults overwrites them from the template, and
        /// SaveVirtualGridDefaults writes them back.
        /// </summary>
        double distance_X = 13.123359580039999; //13.12;
        double distance_Y = 13.123359580039999; //13.12;
        
        /// <summary>
        /// Static, so all instances share the document from the last dialog opened. The Apply
        /// handler has no document argument and uses this one.
        /// </summary>
        [XmlIgnore] 
        private static Document _docStatic;
        /// <summary>
        /// Set by PromptUserToUpdateParameters. buttonApply_Click uses it, so Apply works only on a
        /// form opened through that method.
        /// </summary>
        [XmlIgnore] 
        private IVirtualGridManager vgManager;
        /// <summary>
        /// Starts at the global cap. InitalizeDefaults may then overwrite it with the template
        /// value.
        /// </summary>
        int _maximumCountX =GlobalParametersVG.VirtualGridMaxXYCount;

        /// <summary>
        /// Shown as the X_MaxNumber_Rule row. MaximumCountY matches the Y_MaxNumber_Rule row. Both
        /// are saved to the template defaults.
        /// </summary>
        public int MaximumCountX
        {
            get { return _maximumCountX; }
            set { _maximumCountX = value; }
        }
        int _maximumCountY = GlobalParametersVG.VirtualGridMaxXYCount; 

        public int MaximumCountY
        {
            get { return _maximumCountY; }
            set { _maximumCountY = value; }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. Here every value stays at its
        /// initializer and the origin and axes stay unassigned.
        /// </summary>
        public VirtualGridInfo()
        {

        }
        /// <summary>
        /// Initializes a new instance of the VirtualGridInfo class from the given wall.
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="WallBased">Indicates whether the wall based Virtual grid calls this constructor.</param>
        public VirtualGridInfo(Wall wall, bool WallBased = false)
        {
            // With a null wall the object keeps its initializers: WallBased false, WallId -1 and
            // the fresh defaults object.
            if (wall != null)
            {
                // WallBased must be set before InitalizeDefaults, because it chooses between the
                // space defaults and the wall defaults.
                this.WallBased = WallBased;
                this.WallId = wall.Id.IntegerValue;
                Document doc = wall.Document;
                InitalizeDefaults(doc);
            }
        }
        /// <summary>
        /// Initializes all the default values based on the BID specific template defaults.
        /// </summary>
        /// <param name="doc"></param>
        private void InitalizeDefaults(Document doc)
        {
            // A null document keeps the fresh defaults object and every initializer.
            if (doc != null)
            {
                if (!WallBased)
                {
                    _defaults = VirtualGridInfoDefaults.GetVirtualGridDefaultsSpace(doc);
                }
                else
                {
                    _defaults = VirtualGridInfoDefaults.GetVirtualGridDefaultsWall(doc);
                }

                // A null result leaves the current values in place, but _defaults is now null, so
                // a later SaveVirtualGridDefaults writes nothing.
                if (_defaults != null)
                {
                    this.Distance_X = _defaults.Distance_X;
                    this.Distance_Y = _defaults.Distance_Y;
                    // These lines write the backing fields directly. The setters are plain, so the
                    // effect is the same as going through the properties.
                    this.distances_Round_To = _defaults.Distances_Round_To;
                    this.min_Distance_From_Wall = _defaults.Min_Distance_From_Wall;
                    this.diffuser_Elevation = _defaults.Diffuser_Elevation;
                    // The default elevation and the current elevation both start from the template
                    // value. They diverge only when the user edits one of them in the dialog.
                    this.DefaultDiffuser_Elevation = _defaults.Diffuser_Elevation;
                    this.MaximumCountY = _defaults.MaximumCountY;
                    this.MaximumCountX = _defaults.MaximumCountX;
                }
            }
        }
        /// <summary>
        /// Rotates the planning origin family instance.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="originFi"></param>
        private void RotatePlacementFs(Document doc, FamilyInstance originFi)
        {
            // The angle from the marker's hand direction to XVec is measured around the vertical
            // axis. For example, a hand direction along X and an XVec along Y give π/2, so the
            // marker turns a quarter turn about a vertical line through Origin, where the callers
            // place it in plan.
            if (originFi != null)
            {
                double angle = originFi.HandOrientation.AngleOnPlaneTo(XVec, XYZ.BasisZ);
                // The comparison is exact, so rotation is skipped only when the angle is exactly
                // zero.
                if (angle != 0)
                {
                    Autodesk.Revit.DB.Line axis = LineUtils.NewLine(Origin, XYZ.BasisZ, false);
                    TransformationUtils.RotateElement(doc, originFi.Id, axis, angle, true);
                }
            }
        }

        /// <summary>
        /// present dialog, get values, update variables, return true if values changes
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="vgManager"></param>
        /// <returns>true if values changed</returns>
        public bool PromptUserToUpdateParameters(Autodesk.Revit.DB.Document doc, IVirtualGridManager vgManager, out bool cancel, string formCaption="")
        {
            // Stays false on both returns after OK. Only the cancel branch sets it to true.
            cancel = false;
            this.vgManager = vgManager;
            // Building the rows first also sets gridType, which the later read-backs depend on.
            RuleParameterSet pSet = CreateRuleParameterSet(doc, vgManager.VGrid._spatialElement, vgManager);
            if (string.IsNullOrWhiteSpace(formCaption))
            {
                formCaption = Tallenex.Mui.Localization.GetString("globalCaptionManageVirtualGrid");
            }
            // The title has the form "<caption> - <category>, <family>:<type>", taken from the
            // manager's sub-component instance.
            string title = formCaption + " - " + vgManager.VgSubComponent.Category.Name + ", " +
                    vgManager.VgSubComponent.Symbol.Family.Name + ":" +
                    vgManager.VgSubComponent.Symbol.Name;

            // Must be set before the dialog opens, because buttonApply_Click reads it.
            _docStatic = doc;


            FamilyInstance fiOrigin = null;

            // Metric and imperial marker family names. The first matching symbol found is used.
            List<string> placementfsNames = new List<string>{
                "M_Planning_Origin",
                "I_Planning_Origin"}; 

            // A null result, or a result that is not a FamilySymbol, means no marker is placed.
            // The dialog still opens.
            FamilySymbol fs = SpecialGrid.GetSpecialGridFamilySymbol(doc, placementfsNames) as FamilySymbol;
            if (fs != null)
            {
                // This level, taken from the grid origin, only gates the placement. The floor or
                // ceiling branch places the marker on the space level.
                Level l = vgManager.VGrid.GetLevelFromSpace(vgManager.VGrid.origin);

                if (l != null)
                {
                    // The temporary origin marker is placed in its own committed transaction so it
                    // shows while the modal dialog is open. Any failure leaves fiOrigin null and
                    // the dialog still opens.
                    GlobalTransaction.StartTransaction();
                    try
                    {
                        if (WallBased)
                        {
                            // Wall-based grids place the marker at the full 3D origin and set its
                            // "Wall" parameter to 1.
                            fiOrigin = this.PlacePlanningOrigin(doc, this.Origin, fs, true, l);
                        }
                        else
                        {//Floor or Ceiling based
                            // The marker goes to the X and Y of the origin at the elevation of the
                            // space level, not at the diffuser elevation. If the space has no
                            // level, no marker is placed.
                            Level lSpace = NordeMex.ElementUtils.LevelUtils.GetLevel(this.vgManager.Space);
                            if (lSpace != null)
                            {
                                //fix for data type inconsistency
                                XYZ pointPS = new XYZ(Origin.X, Origin.Y, lSpace.Elevation);
                                fiOrigin = this.PlacePlanningOrigin(doc, pointPS, fs, false, lSpace);
                            }
                        }
                    }
                    catch { }
                    GlobalTransaction.CommitTransaction();
                    DocumentRefreshUtils.RegenerateWithRefreshActiveView(doc);
                }
            }

            // Passed to the form as a check that takes a parameter name and a value. The form
            // decides when to call it.
            Func<string, double, bool> checkRuleFunction = vgManager.CheckRule;
            // Each pass shows the dialog once. OK returns, SwitchPoints and Grow start another
            // pass, and any other result cancels.
            while (true)
            {
                // A new form is built on every pass, so the Apply handler is attached again each
                // time.
                FormExtendedRuleParameters pForm = new FormExtendedRuleParameters(pSet, title, false, doc, checkRuleFunction, this.GridType, vgManager);
                pForm.buttonApply.Click += new EventHandler(buttonApply_Click);


                // The form is widened by 200 pixels before it is shown.
                pForm.Width += 200;

                // Modal, so Apply clicks are handled inside this call by buttonApply_Click.
                if (pForm.ShowDialog() == DialogResult.OK)
                {
                    // The marker is deleted before the values are read, so it never outlives an
                    // OK.
                    if (fiOrigin != null)
                    {//delete placemnt familuy INSTANCE
                        DocumentUtils.DeleteElement(fiOrigin);
                    }
                    // After Apply the values are already in the grid, so OK only closes the
                    // dialog, unless a value was edited since.
                    if (!pForm.applyPerformed)
                    {
                        // RefreshParameterSet is called before ParameterSet is read, here and in
                        // every other branch that reads the set.
                        pForm.RefreshParameterSet();
                        RuleParameterSet pSetOk = pForm.ParameterSet;
                        UpdateFromRuleParameters(doc, pSetOk);
                        //check that Z values are equal
                        if (!WallBased)
                        {
                            // For example, an origin at (10, 5, 0) with an elevation of 5.9055 ft
                            // (1.8 m) becomes (10, 5, 5.9055).
                            Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);
                        }
                        // No grid update is done in this branch. The true result tells the caller
                        // that the values changed.
                        vgManager.VGrid.GridInfo = this;
                        return true;
                    }
                    else
                    {
                        // Returns false because Apply already pushed the values to the grid.
                        return false;
                    }


                }
                else
                {
                    // SwitchPoints: the user picks in the model, the distribution checkbox is
                    // inverted, and the dialog reopens with the set it had.
                    if (pForm.ExitCode == NordeMex.Global.FormExitCodes.SwitchPoints)
                    {
                        // The form is marked OK and not saved, so the next pass starts clean.
                        pForm.ExitCode = NordeMex.Global.FormExitCodes.NonSaved;
                        pForm.DialogResult = DialogResult.OK;

                        // Lets the user pick one element in the model while the dialog is closed.
                        UIDocument uidoc = new UIDocument(doc);
                        NordeMex.ElementUtils.SelectionUtils.PickOne(uidoc);

                        pForm.RefreshParameterSet();
                        pSet = pForm.ParameterSet;

                        try
                        {
                            // The button switches the distribution: the checkbox is inverted here
                            // and read as shown on OK.
                            RuleParameter pDiffuserElevation = pSet.GetRuleParameter("Calculate_Array_Distance");
                            if (pDiffuserElevation != null)
                            {
                                bool b = false;

                                // The value was written with Convert.ToString(bool), so it reads
                                // "True" or "False". For example, "False" parses, becomes true and
                                // is stored as "True". A value that does not parse is left
                                // unchanged.
                                if (bool.TryParse(pDiffuserElevation.ValueString, out b))
                                {
                                    b = !b;
                                    pDiffuserElevation.ValueString = b.ToString();
                                }
                            }
                        }
                        catch
                        {

                        }
                        // The dialog reopens with the edited set, not a rebuilt one.
                        continue;
                    }
                    else if (pForm.ExitCode == NordeMex.Global.FormExitCodes.Grow)
                    {
                        // Grow: the user picks a new wall, the grid is recalculated for it, and
                        // the dialog reopens with rows built from the new values.
                        pForm.ExitCode = NordeMex.Global.FormExitCodes.NonSaved;
                        pForm.DialogResult = DialogResult.OK;
                        UIDocument uidoc = new UIDocument(doc);

                        // Model selection is limited to walls. If nothing is picked, a second
                        // attempt picks a wall by point at the space location's Z. Errors from
                        // that attempt are ignored and the grid stays unchanged.
                        Wall wallRemember = NordeMex.ElementUtils.SelectionUtils.PromptUserToSelectInModel(uidoc,
                                            ObjectType.Element, new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false), Tallenex.Mui.Localization.GetString("messageSelectWall"), true) as Wall;

                        if (wallRemember == null)
                        {
                            try
                            {
                                // The fallback pick uses the Z of the space location point. An
                                // empty string is passed as the last argument.
                                wallRemember = VGSelectionUtilities.PickWallByPoint(uidoc, LocationUtils.GetLocationPointPoint(vgManager.Space).Z, "");
                            }
                            catch
                            {
                            }
                        }

                        pForm.RefreshParameterSet();
                        pSet = pForm.ParameterSet;
                        // Dialog edits are read before the wall changes, so the recalculation uses
                        // them.
                        UpdateFromRuleParameters(doc, pSet);

                        if (wallRemember != null)
                        {
                            GlobalTransaction.StartTransaction();
                            try
                            {
                                if (fiOrigin != null)
                                {
                                    try
                                    {
                                        DocumentUtils.DeleteElement(fiOrigin);
                                    }
                                    catch { }

                                }
                                // Changing the wall recomputes the bounding rectangle and pushes
                                // the grid. The values the grid then holds are copied back into
                                // this object.
                                vgManager.VGrid.Wall = wallRemember;
                                // WallId follows the newly picked wall, so the id saved with the
                                // settings matches the grid's wall.
                                WallId = wallRemember.Id.IntegerValue;
                                vgManager.VGrid.CalculateBoundingRectangle(doc, this);

                                if (!WallBased)
                                {
                                    Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);
                                }
                                // Pushes these settings to the grid element with the manager's
                                // current id and binding. The binding is checked next, and the
                                // values are then copied back.
                                vgManager.UpdateVirtualGridProxy(this, vgManager.VGridID, vgManager.Binding, true);
                                vgManager.CheckBinding(vgManager.Binding);

                                UpdateFromVirtualGrid(vgManager.VGrid);

                                //restore family instance
                                if (fs != null)
                                {
                                    // The marker is placed again at the new origin. It is always
                                    // placed as not wall-based here, whatever WallBased is.
                                    Level l = vgManager.VGrid.GetLevelFromSpace(vgManager.VGrid.origin);
                                    if (l != null)
                                    {
                                        GlobalTransaction.StartTransaction();
                                        try
                                        {
                                            fiOrigin = this.PlacePlanningOrigin(doc, this.Origin, fs, false, l);
                                        }
                                        catch
                                        {
                                        }
                                        GlobalTransaction.CommitTransaction();
                                    }
                                }
                            }
                            catch { }
                            // Committed even when a step above threw, because the exception is
                            // swallowed. Steps that ran before the failure stay in the document.
                            GlobalTransaction.CommitTransaction();
                            // _docStatic is the same document that was stored at the start of this
                            // method.
                            new UIDocument(_docStatic).RefreshActiveView();
                        }
                        // The set is rebuilt from the updated values, whether or not a wall was
                        // picked.
                        pSet = CreateRuleParameterSet(doc, vgManager.VGrid._spatialElement, vgManager);
                        continue;
                    }
                    else
                    {
                        // Cancel or any exit code not handled above ends the loop and returns
                        // false with cancel set to true.
                        cancel = true;
                        break;
                    }
                }
            }
            // Reached only on cancel. Removes the marker if it still exists.
            if (fiOrigin != null)
            {
                try
                {
                    DocumentUtils.DeleteElement(fiOrigin);
                }
                catch { }
            }
            // The only return after a cancel. Both OK cases return from inside the loop.
            return false;
        }

        /// <summary>
        /// Places a marker instance at point on level l. When the family has a "Wall" parameter, it
        /// is set to 1 for wall-based and 0 otherwise. Returns null if placement fails. A failure
        /// while setting the parameter still returns the instance, but without the rotation.
        /// </summary>
        public FamilyInstance PlacePlanningOrigin(Document doc, XYZ point, FamilySymbol fs, bool wallBasedPar, Level l)
        {
            FamilyInstance result = null;
            try
            {
                // Revit allows element creation only inside an open transaction, so the callers
                // start a GlobalTransaction first.
                result = doc.Create.NewFamilyInstance(point, fs, l, StructuralType.NonStructural);

                try
                {
                    Parameter p = ParameterUtils.GetParameter(result, "Wall");
                    if (p != null)
                    {
                        if (wallBasedPar)
                        {
                            // The "Wall" parameter is set as an integer: 1 for wall-based and 0
                            // for all other grids.
                            p.Set(1);
                        }
                        else
                        {
                            p.Set(0);
                        }

                    }

                }
                catch { }
                // Rotation runs only when placement and the parameter step did not throw, and only
                // for a non-null instance.
                RotatePlacementFs(doc, result);
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Builds the dialog rows in display order. Names are the keys UpdateFromRuleParameters
        /// reads back, so renaming a row breaks the round trip. As a side effect, this sets
        /// gridType from the family symbol, and may set Air_Speed_in_Space, ThrowParameterName and
        /// CalculatedThrowParameterName.
        /// </summary>
        public RuleParameterSet CreateRuleParameterSet(Document doc, SpatialElement spatialElement, IVirtualGridManager vgManager)
        {
            // check grid type

            gridType = VirtualGridTypeUtilities.GetGridType(vgManager.GridFs);

            // Return grids show no air speed row, so the value is reset to its initializer.
            if (gridType == VirtualGridType.Return)
            {
                // Also stops a value from an earlier supply session from being kept for a return
                // grid.
                Air_Speed_in_Space = 0.6561679790033333;
            }

            // Three spaces are put before each caption under a separator, so the rows read as
            // indented under their heading.
            string space = "   ";
            // The format comes from the document's display rounding for length. See GetFormat.
            string format = GetFormat(MyUnit.GetDispalyUnitRounding(UnitType.UT_Length, doc));
            RuleParameterSet pSet = new RuleParameterSet();
            // 410 pixels for captions and 90 for values.
            pSet.CaptionWidth = 400 + 10;
            pSet.ValueWidth = 90;

            pSet.RuleParameters = new List<RuleParameter>();

            // Separator rows have an empty read-only value and act as section headings. Their
            // names are never read back.
            RuleParameter separatorDiffuserDistributionArea = new RuleParameter();
            separatorDiffuserDistributionArea.Name = "separatorDiffuserDistributionArea";
            separatorDiffuserDistributionArea.Caption = Tallenex.Mui.Localization.GetString("globalCaptionDiffuserDistributionArea");
            separatorDiffuserDistributionArea.ValueString = "";
            separatorDiffuserDistributionArea.SetDataType(typeof(string));
            separatorDiffuserDistributionArea.ReadOnly = true;
            separatorDiffuserDistributionArea.Separtator = true;
            pSet.RuleParameters.Add(separatorDiffuserDistributionArea);


            // AddRuleParameter takes the internal value in feet and a unit type. GetValueDouble
            // reads it back with the same unit type and key.
            pSet.AddRuleParameter(doc, "Length", space + Tallenex.Mui.Localization.GetString("globalCaptionLengthXDirection"),
                UnitType.UT_Length, Length, format);

            pSet.AddRuleParameter(doc, "Width", space + Tallenex.Mui.Localization.GetString("globalCaptionWidthYDirection"),
                UnitType.UT_Length, Width, format);

            // A button cell whose value is its localized label. Only its read-only state depends
            // on WallBased.
            RuleParameter pBondingWall = new RuleParameter();
            pBondingWall.Name = "boundingWallPicker";
            pBondingWall.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionXBaseWall");
            pBondingWall.ValueString = Tallenex.Mui.Localization.GetString("messagePickAWall");
            pBondingWall.SetDataType(typeof(DataGridViewButtonCell));
            // Wall-based grids already have a fixed wall, so the picker is locked.
            if (WallBased)
            {
                pBondingWall.ReadOnly = true;
            }
            pSet.RuleParameters.Add(pBondingWall);

            RuleParameter separatorAirSpeedInSpace = new RuleParameter();
            separatorAirSpeedInSpace.Name = "separatorAirSpeedInSpace";
            separatorAirSpeedInSpace.Caption = Tallenex.Mui.Localization.GetString("globalCaptionRoomSpace");
            separatorAirSpeedInSpace.ValueString = "";
            separatorAirSpeedInSpace.SetDataType(typeof(string));
            separatorAirSpeedInSpace.ReadOnly = true;
            separatorAirSpeedInSpace.Separtator = true;
            pSet.RuleParameters.Add(separatorAirSpeedInSpace);


            RuleParameter pSpace = new RuleParameter();
            pSpace.Name = "spaceNameRule";
            pSpace.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionRoomSpaceName");
            // With a null spatial element, the name, number and level rows are added without a
            // value.
            if (spatialElement != null)
            {
                pSpace.ValueString = spatialElement.Name;
            }
            pSpace.SetDataType(typeof(string));
            pSpace.ReadOnly = true;
            pSet.RuleParameters.Add(pSpace);

            RuleParameter pSpace_number = new RuleParameter();
            pSpace_number.Name = "spaceNumberRule";
            pSpace_number.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionRoomSpaceNumber");
            if (spatialElement != null)
            {
                pSpace_number.ValueString = spatialElement.Number;
            }
            pSpace_number.SetDataType(typeof(string));
            pSpace_number.ReadOnly = true;
            pSet.RuleParameters.Add(pSpace_number);

            RuleParameter pSpace_level = new RuleParameter();
            pSpace_level.Name = "spaceLevelRule";
            pSpace_level.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionRoomSpaceLevel");
            if (spatialElement != null)
            {
                Level level = NordeMex.ElementUtils.LevelUtils.GetLevel(spatialElement);
                if (level != null)
                {
                    pSpace_level.ValueString = level.Name;
                }
            }
            pSpace_level.SetDataType(typeof(string));
            pSpace_level.ReadOnly = true;
            pSet.RuleParameters.Add(pSpace_level);


            // The air speed row uses the velocity unit type and its own display rounding, not the
            // length format.
            if (gridType == VirtualGridType.Supply)
            {
                pSet.AddRuleParameter(doc, "Air_Speed_in_Space", space + Tallenex.Mui.Localization.GetString("globalCaptionMaximalAirSpeedInSpace"),
               UnitType.UT_HVAC_Velocity, Air_Speed_in_Space, this.GetFormat(MyUnit.GetDispalyUnitRounding(UnitType.UT_HVAC_Velocity, doc)));
            }

            RuleParameter constrains = new RuleParameter();
            constrains.Name = "separatorMechanicaAirFlow";
            constrains.Caption = Tallenex.Mui.Localization.GetString("globalCaptionConstraints");

            constrains.ValueString = "";
            constrains.SetDataType(typeof(string));
            constrains.ReadOnly = true;
            constrains.Separtator = true;
            pSet.RuleParameters.Add(constrains);

            // Both branches use the key "Default_Diffuser_Elevation". Only the caption changes, so
            // the read-back works for both kinds of grid.
            if (!WallBased)
            {
                pSet.AddRuleParameter(doc, "Default_Diffuser_Elevation", space + Tallenex.Mui.Localization.GetString("globalCaptionDefaultElevation"),
               UnitType.UT_Length, defaultDiffuser_Elevation, format);
            }
            else
            {
                pSet.AddRuleParameter(doc, "Default_Diffuser_Elevation", space + Tallenex.Mui.Localization.GetString("globalCaptionDefaultFaceOffset"),
               UnitType.UT_Length, defaultDiffuser_Elevation, format);
            }

            if (!WallBased)
            {
                pSet.AddRuleParameter(doc, "Diffuser_Elevation", space + Tallenex.Mui.Localization.GetString("globalCaptionElementPlacementElevation"),
                 UnitType.UT_Length, Diffuser_Elevation, format);
            }
            else
            {
                pSet.AddRuleParameter(doc, "Diffuser_Elevation", space + Tallenex.Mui.Localization.GetString("globalCaptionElementPlacementFaceOffset"),
                UnitType.UT_Length, Diffuser_Elevation, format);
            }
            // Find returns null when the row is missing, and the resulting exception is swallowed.
            try
            {
                //check if readonly works for Diffuser_Elevation 
                pSet.RuleParameters.Find(x => x.Name == "Diffuser_Elevation").ReadOnly = !vgManager.CanChangeElementElevation;
            }
            catch { }
            // Both are read in one try block. If the first parameter is missing, AsString throws,
            // and neither value is set. If only the second is missing, pname is kept.
            string p_t_ps = "";
            string pname = "";
            // Either symbol parameter may be absent. Then the localized caption is used and the
            // previous name is kept.
            try
            {
                pname = ParameterUtils.GetParameter(vgManager.GridFs, GlobalParametersVG.VirtualGridThrowParameter).AsString();

                p_t_ps = ParameterUtils.GetParameter(vgManager.GridFs, GlobalParametersVG.VirtualGridThrowParameterDisplayName).AsString();
            }
            catch
            {
            }
            string pThrowCaption = Tallenex.Mui.Localization.GetString("globalCaptionThrow");
            // When the symbol gives a display name, it replaces the localized "Throw" caption.
            if (!string.IsNullOrWhiteSpace(p_t_ps))
            {
                pThrowCaption = p_t_ps;
            }
            if (!string.IsNullOrWhiteSpace(pname))
                this.ThrowParameterName = pname;

            // Throw, calculation elevation and calculated throw apply only to supply grids.
            if (gridType == VirtualGridType.Supply)
            {


                // The Throw row shows the current value, and UpdateFromRuleParameters reads it
                // back only for supply grids.
                pSet.AddRuleParameter(doc, "Throw", space + pThrowCaption,
                        UnitType.UT_Length, Throw, format);
            }


            if (gridType == VirtualGridType.Supply)
            {
                pSet.AddRuleParameter(doc, "Calculation_Elevation", space + Tallenex.Mui.Localization.GetString("globalCaptionCalculationElevation"),
                    UnitType.UT_Length, Calculation_Elevation, format);


                #region Calculated_Throw

                // Same pattern as the throw parameters above, for the calculated throw.
                string calculated_t_ps = "";
                string cpname = "";

                try
                {
                    cpname = ParameterUtils.GetParameter(vgManager.GridFs, GlobalParametersVG.VirtualGridCalculatedThrowParameter).AsString();

                    calculated_t_ps = ParameterUtils.GetParameter(vgManager.GridFs, GlobalParametersVG.VirtualGridCalculatedThrowParameterDisplayName).AsString();
                }
                catch
                {
                }
                string pCalculatedThrowCaption = Tallenex.Mui.Localization.GetString("globalCaptionCalculatedThrow");
                if (!string.IsNullOrWhiteSpace(calculated_t_ps))
                {
                    pCalculatedThrowCaption = calculated_t_ps;
                }
                // The extra flags are also passed to the Start, End and True rows, which are
                // values computed by the grid.
                pSet.AddRuleParameter(doc, "Calculated_Throw", space + pCalculatedThrowCaption,
                  UnitType.UT_Length, Calculated_Throw, format, false, true);

                if (!string.IsNullOrWhiteSpace(cpname))
                    this.CalculatedThrowParameterName = cpname;
                #endregion




            }
            // The heading for the distribution rows: the real count, the distances, the requested
            // counts and the two calculation controls.
            RuleParameter separatorDiffuserDistributionPlaning = new RuleParameter();
            separatorDiffuserDistributionPlaning.Name = "seperatorDiffuserDistributionPlaning";
            separatorDiffuserDistributionPlaning.Caption = Tallenex.Mui.Localization.GetString("globalCaptionDiffuserDistributionPlaning");
            separatorDiffuserDistributionPlaning.ValueString = "";
            separatorDiffuserDistributionPlaning.SetDataType(typeof(string));
            separatorDiffuserDistributionPlaning.ReadOnly = true;
            separatorDiffuserDistributionPlaning.Separtator = true;
            pSet.RuleParameters.Add(separatorDiffuserDistributionPlaning);

            // A read-only integer row that shows the manager's count of real sub-components. It is
            // not read back.
            RuleParameter pReal_Number_Of_Diffusers = new RuleParameter();
            pReal_Number_Of_Diffusers.Name = "Real_Nr_Of_DiffusersRule";
            pReal_Number_Of_Diffusers.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionRealNumberOfDiffusers");
            pReal_Number_Of_Diffusers.ValueString = Convert.ToString(vgManager.RealSubComponentCount);
            pReal_Number_Of_Diffusers.SetDataType(typeof(int));
            pReal_Number_Of_Diffusers.ReadOnly = true;
            pSet.RuleParameters.Add(pReal_Number_Of_Diffusers);


            // Distance rows for the X and Y directions, read back into Distance_X and Distance_Y.
            pSet.AddRuleParameter(doc, "Distance_X", space + Tallenex.Mui.Localization.GetString("globalCaptionDistanceX"),
                 UnitType.UT_Length, Distance_X, format);

            pSet.AddRuleParameter(doc, "Distance_Y", space + Tallenex.Mui.Localization.GetString("globalCaptionDistanceY"),
                UnitType.UT_Length, Distance_Y, format);

            // When spacing comes from the calculated throw, the distances become read-only.
            if (Calculate_Array_Distance)
            {
                try
                {
                    // GetRuleParameter may return null. The exception that follows is caught, and
                    // the row stays editable.
                    pSet.GetRuleParameter("Distance_X").ReadOnly = true;
                    pSet.GetRuleParameter("Distance_Y").ReadOnly = true;
                }
                catch
                { }
            }



            // Editable integer rows, read back with the current counts as the fallback.
            RuleParameter pNumber_X = new RuleParameter();
            pNumber_X.Name = "Number_X";
            pNumber_X.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionNumberInXDirection");
            pNumber_X.ValueString = Convert.ToString(this.Number_X);
            pNumber_X.SetDataType(typeof(int));
            pSet.RuleParameters.Add(pNumber_X);

            RuleParameter pNumber_Y = new RuleParameter();
            pNumber_Y.Name = "Number_Y";
            pNumber_Y.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionNumberInYDirection");
            pNumber_Y.ValueString = Convert.ToString(this.Number_Y);
            pNumber_Y.SetDataType(typeof(int));
            pSet.RuleParameters.Add(pNumber_Y);


            // The checkbox whose value the SwitchPoints branch inverts. Its value string is "True"
            // or "False".
            RuleParameter pCalculateArrayDistance = new RuleParameter();
            pCalculateArrayDistance.Name = "Calculate_Array_Distance";
            pCalculateArrayDistance.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionDistributeByCalculatedThrow"); ;
            pCalculateArrayDistance.ValueString = Convert.ToString(Calculate_Array_Distance);
            pCalculateArrayDistance.SetDataType(typeof(bool));

            pSet.RuleParameters.Add(pCalculateArrayDistance);


            // A button cell labeled with the localized formula text. It has no value to read back.
            RuleParameter pCalculateParameterBySpacingButton = new RuleParameter();
            pCalculateParameterBySpacingButton.Name = "calculateBySpacingButton";
            pCalculateParameterBySpacingButton.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionCalculateByThrowButton");
            pCalculateParameterBySpacingButton.ValueString = Tallenex.Mui.Localization.GetString("buttonCalculateFormula");
            pCalculateParameterBySpacingButton.SetDataType(typeof(DataGridViewButtonCell));
            pSet.RuleParameters.Add(pCalculateParameterBySpacingButton);

            RuleParameter seperatorPlacementParameters = new RuleParameter();
            seperatorPlacementParameters.Name = "seperatorPlacementParameters";
            seperatorPlacementParameters.Caption = Tallenex.Mui.Localization.GetString("globalCaptionPlacementParameters");
            seperatorPlacementParameters.ValueString = "";
            seperatorPlacementParameters.SetDataType(typeof(string));
            seperatorPlacementParameters.ReadOnly = true;
            seperatorPlacementParameters.Separtator = true;
            pSet.RuleParameters.Add(seperatorPlacementParameters);

            // Editable offsets from the origin in X and Y, with the rounding and wall-distance
            // rows after them.
            pSet.AddRuleParameter(doc, "Default_X", space + Tallenex.Mui.Localization.GetString("globalCaptionOffsetFromOriginInXDirection"),
                                             UnitType.UT_Length, Default_X, format);

            pSet.AddRuleParameter(doc, "Default_Y", space + Tallenex.Mui.Localization.GetString("globalCaptionOffsetFromOriginInYDirection"),
                              UnitType.UT_Length, Default_Y, format);

            pSet.AddRuleParameter(doc, "Distances_Round_To", space + Tallenex.Mui.Localization.GetString("globalCaptionDistancesRoundTo"),
                             UnitType.UT_Length, Distances_Round_To, format);

            pSet.AddRuleParameter(doc, "Min_Distance_From_Wall", space + Tallenex.Mui.Localization.GetString("globalCaptionMinimumDistanceFromWall"),
               UnitType.UT_Length, Min_Distance_From_Wall, format);

            // The mirror checkboxes, read back by name into Reverse_X and Reverse_Y.
            RuleParameter pReverse_X = new RuleParameter();
            pReverse_X.Name = "Reverse_X";
            pReverse_X.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionMirrorX");
            pReverse_X.ValueString = Convert.ToString(Reverse_X);
            pReverse_X.SetDataType(typeof(bool));
            pSet.RuleParameters.Add(pReverse_X);

            RuleParameter pReverse_Y = new RuleParameter();
            pReverse_Y.Name = "Reverse_Y";
            pReverse_Y.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionMirrorY");
            pReverse_Y.ValueString = Convert.ToString(Reverse_Y);
            pReverse_Y.SetDataType(typeof(bool));
            pSet.RuleParameters.Add(pReverse_Y);


            RuleParameter separatorConfigurationData = new RuleParameter();
            separatorConfigurationData.Name = "separatorConfigurationData";
            separatorConfigurationData.Caption = Tallenex.Mui.Localization.GetString("globalCaptionConfigurationData");
            separatorConfigurationData.SetDataType(typeof(string));
            separatorConfigurationData.ValueString = "";
            separatorConfigurationData.ReadOnly = true;
            separatorConfigurationData.Separtator = true;
            pSet.RuleParameters.Add(separatorConfigurationData);

            // The max-count rows are keyed X_MaxNumber_Rule and Y_MaxNumber_Rule.
            // UpdateFromRuleParameters reads them back into MaximumCountX and MaximumCountY.
            RuleParameter pMaximalNumberOfXDirection = new RuleParameter();
            pMaximalNumberOfXDirection.Name = "X_MaxNumber_Rule";
            pMaximalNumberOfXDirection.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionMaxNumberInXDirection");
            pMaximalNumberOfXDirection.ValueString = Convert.ToString(MaximumCountX);
            pMaximalNumberOfXDirection.SetDataType(typeof(int));
            pSet.RuleParameters.Add(pMaximalNumberOfXDirection);

            RuleParameter pMaximalNumberOfYDirection = new RuleParameter();
            pMaximalNumberOfYDirection.Name = "Y_MaxNumber_Rule";
            pMaximalNumberOfYDirection.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionMaxNumberInYDirection");
            pMaximalNumberOfYDirection.ValueString = Convert.ToString(MaximumCountY);
            pMaximalNumberOfYDirection.SetDataType(typeof(int));
            pSet.RuleParameters.Add(pMaximalNumberOfYDirection);
            RuleParameter seperatorDiffuserDistances = new RuleParameter();

            seperatorDiffuserDistances.Name = "separatorDiffuserDistances";
            seperatorDiffuserDistances.Caption = Tallenex.Mui.Localization.GetString("globalCaptionDiffuserDistancesStartEnd");
            seperatorDiffuserDistances.SetDataType(typeof(string));
            seperatorDiffuserDistances.ValueString = "";
            seperatorDiffuserDistances.ReadOnly = true;
            seperatorDiffuserDistances.Separtator = true;
            pSet.RuleParameters.Add(seperatorDiffuserDistances);



            // The start and end rows get the same extra flags as the calculated throw row. They
            // are shown but not read back.
            pSet.AddRuleParameter(doc, "X_Start", space + Tallenex.Mui.Localization.GetString("globalCaptionXDirectionStart"),
                                               UnitType.UT_Length, X_Start, format, false, true);

            pSet.AddRuleParameter(doc, "Y_Start", space + Tallenex.Mui.Localization.GetString("globalCaptionYDirectionStart"),
                            UnitType.UT_Length, Y_Start, format, false, true);

            pSet.AddRuleParameter(doc, "X_End", space + Tallenex.Mui.Localization.GetString("globalCaptionXDirectionEnd"),
                             UnitType.UT_Length, X_End, format, false, true);

            pSet.AddRuleParameter(doc, "Y_End", space + Tallenex.Mui.Localization.GetString("globalCaptionYDirectionEnd"),
                          UnitType.UT_Length, Y_End, format, false, true);


            // Read-only rows that show the counts the grid computed.
            RuleParameter pNumber_X_True = new RuleParameter();
            pNumber_X_True.Name = "X_Number_True";
            pNumber_X_True.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionX_Number_True");
            pNumber_X_True.ValueString = Convert.ToString(this.X_Number_True);
            pNumber_X_True.SetDataType(typeof(int));
            pNumber_X_True.ReadOnly = true;
            pSet.RuleParameters.Add(pNumber_X_True);

            RuleParameter pNumber_Y_True = new RuleParameter();
            pNumber_Y_True.Name = "Y_Number_True";
            pNumber_Y_True.Caption = space + Tallenex.Mui.Localization.GetString("globalCaptionY_Number_True");
            pNumber_Y_True.ValueString = Convert.ToString(this.Y_Number_True);
            pNumber_Y_True.SetDataType(typeof(int));
            pNumber_Y_True.ReadOnly = true;
            pSet.RuleParameters.Add(pNumber_Y_True);


            



            // The caption is the localized real-distance text with " X" added. The Y row adds "
            // Y".
            pSet.AddRuleParameter(doc, "Dx_True", space + Tallenex.Mui.Localization.GetString("globalCaptionRealDistance") + " X",
                             UnitType.UT_Length, Dx_True, format, false, true);

           


            pSet.AddRuleParameter(doc, "Sy_True", space + Tallenex.Mui.Localization.GetString("globalCaptionRealDistance") + " Y",
                             UnitType.UT_Length, Sy_True, format, false, true);



            // The set shows each row in the order it was added.
            return pSet;
        }


        /// <summary>
        /// Builds a composite format with p optional decimals. For example, p = 2 gives "{0:0.##}",
        /// which shows 1.5 as "1.5" and 1.456 as "1.46". p = 0 gives "{0:0.}".
        /// </summary>
        private string GetFormat(int p)
        {
            string format = "{0:0.";
            // A p of zero or less adds no "#", so the result is "{0:0.}".
            for (int i = 0; i < p; i++)
            {
                format += "#";
            }
            format += "}";
            return format;
        }

        /// <summary>
        /// Reads the dialog values back. Each current value is the fallback when a row is absent or
        /// invalid. Supply-only rows are read only for supply grids.
        /// </summary>
        public void UpdateFromRuleParameters(Document doc, RuleParameterSet rezultParameters)
        {
            // gridType must already come from CreateRuleParameterSet, because Supply decides
            // whether the supply rows are read.
            if (gridType == VirtualGridType.Supply)
            {
                Throw = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Throw", Throw);
            }
            // Read before the calculation elevation, because a return grid copies this value into
            // it below.
            Diffuser_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Diffuser_Elevation", Diffuser_Elevation);


            if (gridType == VirtualGridType.Supply)
            {
                Calculation_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Calculation_Elevation", Calculation_Elevation);
            }
            else if (gridType == VirtualGridType.Return)
            {
                // Any other grid type keeps its current Calculation_Elevation.
                Calculation_Elevation = Diffuser_Elevation;
            }
            Distances_Round_To = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distances_Round_To", Distances_Round_To);
            Width = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Width", Width);
            Length = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Length", Length);
            Min_Distance_From_Wall = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Min_Distance_From_Wall", Min_Distance_From_Wall);
            Default_X = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_X", Default_X);
            Default_Y = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_Y", Default_Y);
            Number_X = rezultParameters.GetValueInteger("Number_X", Number_X);
            Number_Y = rezultParameters.GetValueInteger("Number_Y", Number_Y);

            // Unlike most rows, this one has no fallback argument.
            Calculate_Array_Distance = rezultParameters.GetValueBoolean("Calculate_Array_Distance");

            if (gridType == VirtualGridType.Supply)
            {
                Air_Speed_in_Space = rezultParameters.GetValueDouble(doc, UnitType.UT_HVAC_Velocity, "Air_Speed_in_Space", Air_Speed_in_Space);
            }


            Distance_X = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distance_X", Distance_X);
            Distance_Y = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Distance_Y", Distance_Y);

            // Read without a fallback.
            Reverse_X = rezultParameters.GetValueBoolean("Reverse_X");
            Reverse_Y = rezultParameters.GetValueBoolean("Reverse_Y");

            // Reads the template elevation into DefaultDiffuser_Elevation, separate from the
            // placement elevation read above.
            DefaultDiffuser_Elevation = rezultParameters.GetValueDouble(doc, UnitType.UT_Length, "Default_Diffuser_Elevation", DefaultDiffuser_Elevation);
            // A failure on the first max count leaves both at their current values.
            try
            {
                MaximumCountX = rezultParameters.GetValueInteger("X_MaxNumber_Rule", MaximumCountX);
                MaximumCountY = rezultParameters.GetValueInteger("Y_MaxNumber_Rule", MaximumCountY);
            }
            catch { }


        }
        /// <summary>
        /// Copies back the values the grid has after recalculation, including the computed True
        /// counts and spacing.
        /// </summary>
        private void UpdateFromVirtualGrid(VirtualGrid vGrid)
        {
            // Throw and air speed are copied only for supply grids, as in the dialog read-back.
            if (gridType == VirtualGridType.Supply)
            {
                Throw = vGrid.Throw;
            }
            // Spacing is changed only here, since no dialog row holds it.
            Spacing = vGrid.Spacing;
            Diffuser_Elevation = vGrid.Diffuser_Elevation;

            if (gridType == VirtualGridType.Supply)
            {
                Calculation_Elevation = vGrid.Calculation_Elevation;
            }
            else
            {
                // Every non-supply grid takes the diffuser elevation here, while the dialog
                // read-back does so only for Return.
                Calculation_Elevation = Diffuser_Elevation;
            }
            Distances_Round_To = vGrid.Distances_Round_To;

            Width = vGrid.Width;
            Length = vGrid.Length;

            Min_Distance_From_Wall = vGrid.Min_Distance_From_Wall;
            Default_X = vGrid.Default_X;
            Default_Y = vGrid.Default_Y;

            Reverse_X = vGrid.Reverse_X;
            Reverse_Y = vGrid.Reverse_Y;
            Number_X = vGrid.Number_X;
            Number_Y = vGrid.Number_Y;
            // These two flags come from the grid, so the values the grid chose override the
            // dialog.
            this.Use_Predefined_Number = vGrid.Use_Predefined_Number;
            this.Calculate_Array_Distance = vGrid.Calculate_Array_Distance;

            if (gridType == VirtualGridType.Supply)
            {
                Air_Speed_in_Space = vGrid.Air_Speed_in_Space;
            }


            // The computed counts are copied in before the dialog rows are rebuilt, so the
            // read-only rows show them.
            X_Number_True = vGrid.X_Number_True;
            Y_Number_True = vGrid.Y_Number_True;

            Distance_X = vGrid.Distance_X;
            Distance_Y = vGrid.Distance_Y;
            this.MaximumCountX = vGrid.MaximumCountX;
            this.MaximumCountY = vGrid.MaximumCountY;

        }

        /// <summary>
        /// Apply handler. It commits the dialog values, updates the grid inside a transaction, then
        /// rebuilds and rebinds the form rows so the recalculated values show. It sets
        /// applyPerformed so that a later OK with no edit since returns false.
        /// </summary>
        void buttonApply_Click(object sender, EventArgs e)
        {

            // The sender is the Apply button. FindForm returns its host form, and if that is not a
            // FormExtendedRuleParameters, the handler does nothing.
            FormExtendedRuleParameters pForm = (sender as Control).FindForm() as FormExtendedRuleParameters;
            if (pForm != null)
            {

                pForm.RefreshParameterSet();
                RuleParameterSet pSetOk = pForm.ParameterSet;

                // Uses the static document, because the event arguments carry none.
                UpdateFromRuleParameters(_docStatic, pSetOk);

                // The grid update and the row rebuild run in one transaction, committed below.
                GlobalTransaction.StartTransaction();
                try
                {


                    // Length and Width are saved and then written back unchanged around the origin
                    // step.
                    double keptLength = this.Length;
                    double keptWidth = this.Width;

                    //check that Z values are equal
                    if (!WallBased)
                    {
                        Origin = new XYZ(Origin.X, Origin.Y, Diffuser_Elevation);
                    }

                    this.Width = keptWidth;
                    this.Length = keptLength;

                    // Pushes this object to the grid element, checks the binding, then copies the
                    // recalculated values back.
                    vgManager.UpdateVirtualGridProxy(this, vgManager.VGridID, vgManager.Binding, true);
                    vgManager.CheckBinding(vgManager.Binding);

                    UpdateFromVirtualGrid(vgManager.VGrid);

                    // The rows are rebuilt from the manager's Space.
                    RuleParameterSet pSet = CreateRuleParameterSet(_docStatic, vgManager.Space, vgManager);

                    // Binds the rebuilt rows to the open form, then applies the grid look again
                    // for the new rows.
                    pForm.BindData(pSet);
                    pForm.InitalizeGridLook();
                }
                catch
                {

                }
                // Committed even after a swallowed exception, so the steps that did run stay in
                // the document.
                GlobalTransaction.CommitTransaction();
                new UIDocument(_docStatic).RefreshActiveView();
                // Set even when the update threw, because the exception is swallowed above.
                pForm.applyPerformed = true;
            }
        }

        /// <summary>
        /// Save all the default values.
        /// </summary>
        public void SaveVirtualGridDefaults()
        {

            // A null _defaults, for example after the template had none, makes this method do
            // nothing.
            if (_defaults != null)
            {
                _defaults.Distance_X = this.Distance_X;
                _defaults.Distance_Y = this.Distance_Y;
                _defaults.Distances_Round_To = this.distances_Round_To;
                _defaults.Min_Distance_From_Wall = this.min_Distance_From_Wall;
                // Saves the template elevation, not the placement elevation. Changing only
                // Diffuser_Elevation leaves the template unchanged.
                _defaults.Diffuser_Elevation = this.DefaultDiffuser_Elevation;
                _defaults.MaximumCountY = this.MaximumCountY;
                _defaults.MaximumCountX = this.MaximumCountX;
                // WallBased chooses whether the wall defaults or the space defaults are written,
                // the same choice InitalizeDefaults makes when loading.
                if (!WallBased)
                {
                    VirtualGridInfoDefaults.SetVirtualGridDefaultsSpace(_defaults);
                }
                else
                {
                    VirtualGridInfoDefaults.SetVirtualGridDefaultsWall(_defaults);
                }
            }

        }

        /// <summary>
        /// Starts as Invalid until a caller sets WallEnd.
        /// </summary>
        private FenveRex.Extentions.BID.WallJoins.Enums.WallEndType wallEnd = FenveRex.Extentions.BID.WallJoins.Enums.WallEndType.Invalid;

        /// <summary>
        /// -1 until a caller sets ReferencePlaneId.
        /// </summary>
        private int referencePlaneId = -1;

    }
}
