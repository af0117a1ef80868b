// Stand-in for Autodesk.Revit.DB.Wall (Revit API): a wall along its location line.
namespace Autodesk.Revit.DB
{
    public class Wall : HostObject
    {
        public bool Flipped { get; set; }

        // Whether the wall may join others at the start (0) and the end (1) of its location line (see WallUtils).
        internal readonly bool[] JoinAllowedAtEnd = { true, true };

        /// <summary>The exterior side: left of the location line's direction, turned round when flipped.</summary>
        public XYZ Orientation
        {
            get
            {
                var line = (Location as LocationCurve)?.Curve;
                if (line == null)
                    return null;
                XYZ side = XYZ.BasisZ.CrossProduct(line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
                return Flipped ? side.Negate() : side;
            }
        }

        public WallType WallType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as WallType; }
            set { SetTypeId(value.Id); }
        }

        public double Width
        {
            get { return WallType == null ? 0 : WallType.Width; }
        }

        public Structure.StructuralWallUsage StructuralUsage { get; set; }

        /// <summary>The grid of a curtain wall (a wall of a curtain wall type); null for other walls.</summary>
        public CurtainGrid CurtainGrid
        {
            get { return WallType != null && WallType.Kind == WallKind.Curtain ? new CurtainGrid(this) : null; }
        }

        // A wall along each curve of the profile, all of one type on one level.
        public static Wall Create(Document document, System.Collections.Generic.IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural, XYZ normal)
        {
            if (profile == null || profile.Count == 0)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The profile has no curves.");
            Wall first = null;
            foreach (Curve curve in profile)
            {
                Wall wall = Create(document, curve, wallTypeId, levelId, 0, 0, false, structural);
                first = first ?? wall;
            }
            return first;
        }

        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            document.EnsureModifiable();
            if (!(document.GetElement(wallTypeId) is WallType) || !(document.GetElement(levelId) is Level))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A wall needs a wall type and a level.");
            var wall = new Wall
            {
                Location = new LocationCurve(curve),
                LevelId = levelId,
                Flipped = flip,
                CategoryId = new ElementId(BuiltInCategory.OST_Walls),
                StructuralUsage = structural ? Structure.StructuralWallUsage.Bearing : Structure.StructuralWallUsage.NonBearing
            };
            wall.SetTypeId(wallTypeId);
            wall.AddParameter("Unconnected Height", StorageType.Double, height, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
            wall.AddParameter("Base Offset", StorageType.Double, offset, BuiltInParameter.WALL_BASE_OFFSET);
            return document.AddElement(wall);
        }
    }
}
