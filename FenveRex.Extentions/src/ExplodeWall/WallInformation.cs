/*
 * Gathers what is needed to split one Revit wall into one new wall per layer: a rebuilt copy of
 * its location curve, its level, unconnected height, normalized orientation, the combined width of
 * its non-membrane layers, and one replacement wall type per layer. The constructor does all the
 * work in one pass. It first collects the doors, windows and structural foundations hosted by the
 * wall, then rebuilds the curve, then walks the compound structure layers. Replacement types come
 * from the shared CommandRunner and are named from material and width. NewWallTypeFound tells
 * callers whether NewWallTypeList is complete enough to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FenveRex.Extentions.Common;
using Tallenex.Mui;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.Geometry;
using FenveRex.UnitUtilities;
using NordeMex.ElementUtils;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using Level = Autodesk.Revit.DB.Level;
using Parameter = Autodesk.Revit.DB.Parameter;
using Line = Autodesk.Revit.DB.Line;
using Wall = Autodesk.Revit.DB.Wall;
using WallType = Autodesk.Revit.DB.WallType;

namespace FenveRex.Extentions.ExplodeWall
{
    public class WallInformation
    {
        private int wallId;
        public int WallId { get { return wallId; } }

        private Wall wall;
        public Wall Wall { get { return wall; } }

        private Curve curve;
        public Curve Curve { get { return curve; } }

        private Level level;
        public Level Level { get { return level; } }

        private double height;
        public double Height { get { return height; } }

        private XYZ orientation;
        public XYZ Orientation { get { return orientation; } }

        /// <summary>
        /// Sum of the widths of all non-membrane layers, in internal units; it stays 0 when the
        /// type has no compound structure.
        /// </summary>
        private double totalThickness;
        public double TotalThickness { get { return totalThickness; } }

        /// <summary>
        /// Holds one wall type for each non-membrane layer, in layer order, up to the first layer
        /// whose material or replacement type is missing.
        /// </summary>
        private List<WallType> newWallTypeList;
        public List<WallType> NewWallTypeList { get { return newWallTypeList; } }
        /// <summary>
        /// Set when the compound structure has exactly one layer, counting membrane layers too.
        /// </summary>
        public Boolean OneLayerWall = false;

        bool isArc = false;
        public bool IsArc { get { return isArc; } }

        bool isLine = false;
        public bool IsLine { get { return isLine; } }

        /// <summary>
        /// False as soon as any non-membrane layer lacks a material or a replacement wall type;
        /// true otherwise, including for walls with no compound structure.
        /// </summary>
        private bool newWallTypeFound;
        public bool NewWallTypeFound { get { return newWallTypeFound; } }

        private CommandRunner commandRunner;

        private List<FamilyInstanceInformation> familyInstances;
        public List<FamilyInstanceInformation> FamilyInstances { get { return familyInstances; } }

        private WallType wallType;
        public WallType WallType { get { return wallType; } set { this.wallType = value; } }


        public WallInformation(CommandRunner commandRunner, Wall wall)
        {
            this.commandRunner = commandRunner;

            this.wall = wall;
            this.wallId = wall.Id.IntegerValue;

            // Must run after wall and wallId are assigned, because the collector reads the wall's
            // bounding box and compares each host id with wallId.
            CollectFamilyInstances();

            LocationCurve lc = (LocationCurve)wall.Location;
            Curve oldCurve = lc.Curve;
            XYZ mp;

            // For an arc, the point at normalized parameter 0.5 is used as the third point, so the
            // rebuilt arc keeps the same bulge between the same end points. If the curve is
            // neither an Arc nor a Line, curve stays null and both flags stay false.
            if (oldCurve as Arc != null)
            {
                isArc = true;
                mp = ((Arc)oldCurve).Evaluate(0.5, true);
                curve = CurveUtils.NewArc(CurveUtils.GetEndPoint(oldCurve, 0), CurveUtils.GetEndPoint(oldCurve, 1), mp);
            }

            // A line is rebuilt as a new bound line between the same two end points.
            if (oldCurve as Line != null)
            {
                isLine = true;
                curve = LineUtils.NewLineBound(CurveUtils.GetEndPoint(oldCurve, 0), CurveUtils.GetEndPoint(oldCurve, 1));
            }


            level = LevelUtils.Level(wall);

            // Height is the wall's unconnected height parameter in internal units; walls whose top
            // is bound to a level still report this stored value.
            Parameter p = ParameterUtils.GetParameter(wall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);

            height = p.AsDouble();

            orientation = wall.Orientation.Normalize();

            wallType = wall.WallType;

            newWallTypeList = new List<WallType>();

            // Starts true and is only ever cleared, so one failing layer marks the whole wall.
            newWallTypeFound = true;

            Parameter parameter = ParameterUtils.GetParameter(wall.WallType, BuiltInParameter.SYMBOL_NAME_PARAM);
            string s = parameter.AsValueString();

            CompoundStructure wallCS = wall.WallType.GetCompoundStructure();

            if (wallCS != null)
            {
                var layers = wallCS.GetLayers();
                if (layers != null) {
                    if (layers.Count == 1) {
                        OneLayerWall = true;
                    }
                    foreach (CompoundStructureLayer layer in layers)
                    {
                        // Membrane layers add no thickness and get no replacement type, so
                        // NewWallTypeList can be shorter than the layer count.
                        if (layer.Function != MaterialFunctionAssignment.Membrane)
                        {
                            totalThickness = totalThickness + layer.Width;

                            Material material = CollectorUtils.GetElement(wall.Document, layer.MaterialId) as Material;

                            if (material != null)
                            {
                                Units units = commandRunner.Document.GetUnits();
                                units.GetFormatOptions(UnitType.UT_Length);

                                // The type name joins the material name, the layer width converted
                                // from internal units by the document's length settings, and "
                                // mm"; for example, a "Brick" layer whose width converts to 108
                                // gives "Brick 108 mm".
                                string newWallTypeName = material.Name + " " + MyUnit.CovertFromAPI(commandRunner.Document, UnitType.UT_Length, layer.Width) + " mm";

                                WallType widthChangeWallType = commandRunner.GetNewWallType(layer, newWallTypeName);

                                // A null type means no replacement exists for this layer; the loop
                                // stops here, leaving the list holding only the earlier layers.
                                if (widthChangeWallType == null)
                                {
                                    newWallTypeFound = false;
                                    break;
                                }
                                newWallTypeList.Add(widthChangeWallType);
                            }
                            else
                            {
                                // A layer without a material cannot be named, so the wall is
                                // marked incomplete and the user is told which wall type is
                                // affected before the loop ends.
                                newWallTypeFound = false;

                                string messageBoxCaption = Localization.GetString("messageBoxCaptionExplodeWallMaterialNotFound");

                                messageBoxCaption = String.Format(messageBoxCaption, wall.WallType.Name);

                                string messageBoxText = Localization.GetString("messageExplodeWallMaterialNotFound");

                                DialogResult result = MessageBox.Show(messageBoxText,
                                                                messageBoxCaption,
                                                                MessageBoxButtons.OK);
                                if (result == System.Windows.Forms.DialogResult.OK)
                            {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills familyInstances with doors, windows and structural foundations hosted by this
        /// wall. Both filters are applied to the same collector, so an element must meet both to
        /// pass.
        /// </summary>
        private void CollectFamilyInstances()
        {
            FilteredElementCollector modelElementCollector = new FilteredElementCollector(commandRunner.Document);

            // The box is taken in the active view. It only narrows the search, and the host check
            // below decides which elements belong to the wall.
            BoundingBoxXYZ bb = wall.get_BoundingBox(commandRunner.Document.ActiveView);

            Outline newOutline = new Outline(bb.Min, bb.Max);

            BoundingBoxIntersectsFilter BBFilter = new BoundingBoxIntersectsFilter(newOutline);

            ElementCategoryFilter categoryFilter1 = new ElementCategoryFilter(BuiltInCategory.OST_Doors);
            ElementCategoryFilter categoryFilter2 = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
            ElementCategoryFilter categoryFilter3 = new ElementCategoryFilter(BuiltInCategory.OST_StructuralFoundation);


            LogicalOrFilter categoryFilter = new LogicalOrFilter(new ElementFilter[] { categoryFilter1, categoryFilter2, categoryFilter3 });

            modelElementCollector.WherePasses(BBFilter);

            modelElementCollector.WherePasses(categoryFilter);

            familyInstances = new List<FamilyInstanceInformation>();

            foreach (FamilyInstance familyInstance in modelElementCollector.OfType<FamilyInstance>())
            {
                Parameter hostParameter = ParameterUtils.GetParameter(familyInstance, BuiltInParameter.INSTANCE_HOST_PARAM);
                // Overlapping the box is not enough; only instances whose host parameter points at
                // this wall are kept, so elements in neighbouring walls are dropped.
                if (hostParameter.AsElementId().IntegerValue == wallId)
                {
                    LocationPoint p = (LocationPoint)familyInstance.Location;

                    FamilyInstanceInformation information = new FamilyInstanceInformation(familyInstance);

                    familyInstances.Add(information);
                }
            }
        }
    }
}
