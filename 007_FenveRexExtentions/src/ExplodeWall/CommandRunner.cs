using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.ExplodeWall
{
    /// <summary>
    /// Explodes walls: each selected layered wall is replaced by one wall per layer (WallInformation
    /// gives the single-layer wall types), side by side from the exterior face inwards, and the
    /// doors, windows and foundations it hosted are placed again in the widest of them.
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

            List<ElementId> newWalls = new List<ElementId>();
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
                    newWalls.AddRange(Explode(information));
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
                document.Create.NewFamilyInstance(instance.Point, instance.Symbol, widest, instance.Level ?? information.Level, StructuralType.NonStructural);
                oldElements.Add(new ElementId(instance.FamilyInstanceId));
            }
            oldElements.Add(information.Wall.Id);
            document.Delete(oldElements);
            return newWalls;
        }
    }
}
