using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.BID.WallJoins;
using FenveRex.Extentions.BID.WallJoins.Enums;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.ExplodeWall
{
    /// <summary>
    /// Explodes walls: each selected layered wall is replaced by one wall per layer (WallInformation
    /// gives the single-layer wall types), side by side from the exterior face inwards, and the
    /// doors, windows and foundations it hosted are placed again in the widest of them, flipped as
    /// they were; where two of the walls met, their layers are joined again.
    /// </summary>
    public class CommandRunner
    {
        private UIApplication uiApp;

        private Document document;
        public Document Document { get { return document; } }

        public CommandRunner(UIApplication uiApp)
        {
            this.uiApp = uiApp;
            this.document = uiApp.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Explodes the selected walls, else the walls picked; returns the ids of the new walls.
        /// </summary>
        public List<ElementId> Run()
        {
            Selection selection = uiApp.ActiveUIDocument.Selection;
            List<Wall> walls = selection.GetElementIds().Select(id => document.GetElement(id)).OfType<Wall>().ToList();
            if (walls.Count == 0)
            {
                walls = selection.PickObjects(ObjectType.Element).Select(r => document.GetElement(r)).OfType<Wall>().ToList();
            }

            // Where the walls meet one another, read before they are replaced.
            List<WallsToConnectJoin> joints = new List<WallsToConnectJoin>();
            foreach (Wall wall in walls)
            {
                WallConnections.InvestigateWallsConnections(joints, wall, walls);
            }

            List<ElementId> newWalls = new List<ElementId>();
            Dictionary<int, List<Wall>> layers = new Dictionary<int, List<Wall>>();
            using (Transaction transaction = new Transaction(document, "Explode wall"))
            {
                transaction.Start();
                foreach (Wall wall in walls)
                {
                    WallInformation information = new WallInformation(this, wall);
                    // A wall of one layer has nothing to split; a layer without a type stops it.
                    if (information.OneLayerWall || !information.NewWallTypeFound || information.NewWallTypeList.Count == 0)
                    {
                        continue;
                    }
                    List<ElementId> made = Explode(information);
                    layers[information.WallId] = made.Select(id => (Wall)document.GetElement(id)).ToList();
                    newWalls.AddRange(made);
                }
                foreach (WallsToConnectJoin joint in joints)
                {
                    if (joint.IsLine0 && joint.IsLine1 && layers.ContainsKey(joint.Wall0Id) && layers.ContainsKey(joint.Wall1Id))
                    {
                        Join(joint, layers[joint.Wall0Id], layers[joint.Wall1Id]);
                    }
                }
                transaction.Commit();
            }
            return newWalls;
        }

        /// <summary>
        /// The wall type of one layer named newWallTypeName: the one of that name, else a copy of a
        /// basic wall type with that layer alone; null when the document has no basic wall type.
        /// </summary>
        public WallType GetNewWallType(CompoundStructureLayer layer, string newWallTypeName)
        {
            List<WallType> wallTypes = new FilteredElementCollector(document).OfClass(typeof(WallType)).Cast<WallType>().ToList();
            WallType wallType = wallTypes.FirstOrDefault(t => t.Name == newWallTypeName);
            if (wallType != null)
            {
                return wallType;
            }
            WallType basic = wallTypes.FirstOrDefault(t => t.Kind == WallKind.Basic);
            if (basic == null)
            {
                return null;
            }
            wallType = (WallType)basic.Duplicate(newWallTypeName);
            wallType.SetCompoundStructure(CompoundStructure.CreateSingleLayerCompoundStructure(layer.Function, layer.Width, layer.MaterialId));
            return wallType;
        }

        private List<ElementId> Explode(WallInformation information)
        {
            List<ElementId> newWalls = new List<ElementId>();
            Wall widest = null;
            // The location line is the wall's centre; the layers run from the exterior face, which
            // lies half the thickness along the orientation.
            double fromExterior = 0;
            foreach (WallType wallType in information.NewWallTypeList)
            {
                double offset = information.TotalThickness / 2 - fromExterior - wallType.Width / 2;
                Curve curve = information.Curve.CreateTransformed(Transform.CreateTranslation(information.Orientation * offset));
                Wall wall = Wall.Create(document, curve, wallType.Id, information.Level.Id, information.Height, 0, information.Wall.Flipped, false);
                newWalls.Add(wall.Id);
                if (widest == null || wallType.Width > widest.WallType.Width)
                {
                    widest = wall;
                }
                fromExterior += wallType.Width;
            }

            List<ElementId> oldElements = new List<ElementId>();
            foreach (FamilyInstanceInformation instance in information.FamilyInstances)
            {
                FamilyInstance placed = document.Create.NewFamilyInstance(instance.Point, instance.Symbol, widest, instance.Level ?? information.Level, StructuralType.NonStructural);
                if (instance.FacingFlipped != placed.FacingFlipped)
                {
                    placed.flipFacing();
                }
                if (instance.HandFlipped != placed.HandFlipped)
                {
                    placed.flipHand();
                }
                oldElements.Add(new ElementId(instance.FamilyInstanceId));
            }
            oldElements.Add(information.Wall.Id);
            document.Delete(oldElements);
            return newWalls;
        }

        /// <summary>
        /// Joins the layers of two walls that met. At a corner each layer runs to the layer of the
        /// other wall that lies as far out of the corner; at a T the layers of the wall that butts
        /// run to the layer of the other wall nearest them.
        /// </summary>
        private static void Join(WallsToConnectJoin joint, List<Wall> walls0, List<Wall> walls1)
        {
            XYZ point = joint.OriginalPoint;
            if (joint.WallConenctionType == WallConnectionType.TType)
            {
                bool butts0 = joint.connectorId == joint.Wall0Id;
                XYZ along = butts0 ? joint.WallVector0 : joint.WallVector1;
                Wall near = (butts0 ? walls1 : walls0).OrderBy(w => (((LocationCurve)w.Location).Curve.Project(point).XYZPoint - point).DotProduct(along)).First();
                foreach (Wall wall in butts0 ? walls0 : walls1)
                {
                    RunTo(wall, near, point);
                }
                return;
            }
            List<Wall[]> pairs = walls0.Select(w => new[] { w, Facing(w, joint.WallVector1, walls1, joint.WallVector0, point) })
                .Concat(walls1.Select(w => new[] { w, Facing(w, joint.WallVector0, walls0, joint.WallVector1, point) })).ToList();
            foreach (Wall[] pair in pairs)
            {
                RunTo(pair[0], pair[1], point);
            }
        }

        // Of the other wall's layers, the one as far out of the corner as the wall's (each measured
        // along the other wall, towards the corner).
        private static Wall Facing(Wall wall, XYZ across, List<Wall> others, XYZ othersAcross, XYZ point)
        {
            double outwards = (End(wall, point) - point).DotProduct(across);
            return others.OrderBy(w => System.Math.Abs((End(w, point) - point).DotProduct(othersAcross) - outwards)).First();
        }

        // The end of the wall's location line nearest the point.
        private static XYZ End(Wall wall, XYZ point)
        {
            Curve curve = ((LocationCurve)wall.Location).Curve;
            return curve.GetEndPoint(0).DistanceTo(point) < curve.GetEndPoint(1).DistanceTo(point) ? curve.GetEndPoint(0) : curve.GetEndPoint(1);
        }

        // Moves the wall's end nearest the point to where its line crosses the other wall's line (in plan).
        private static void RunTo(Wall wall, Wall other, XYZ point)
        {
            LocationCurve location = (LocationCurve)wall.Location;
            XYZ start = location.Curve.GetEndPoint(0), end = location.Curve.GetEndPoint(1);
            XYZ otherStart = ((LocationCurve)other.Location).Curve.GetEndPoint(0), otherEnd = ((LocationCurve)other.Location).Curve.GetEndPoint(1);
            XYZ direction = end - start, otherDirection = otherEnd - otherStart;
            double cross = direction.CrossProduct(otherDirection).Z;
            if (System.Math.Abs(cross) < 1e-9)
            {
                return;
            }
            XYZ crossing = start + direction * ((otherStart - start).CrossProduct(otherDirection).Z / cross);
            bool atStart = start.DistanceTo(point) < end.DistanceTo(point);
            location.Curve = Line.CreateBound(atStart ? new XYZ(crossing.X, crossing.Y, start.Z) : start, atStart ? end : new XYZ(crossing.X, crossing.Y, end.Z));
        }
    }
}
