// Stand-in for Autodesk.Revit.DB.LocationCurve (Revit API): an element placed along a curve.
namespace Autodesk.Revit.DB
{
    public class LocationCurve : Location
    {
        /// <summary>Stand-in only: the element's location line.</summary>
        public LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; set; }

        // Stand-in only: the element placed along the curve (set by Element.Location).
        internal Element Element { get; set; }

        // How near (in feet) a wall's end must come to another wall's location line to join it.
        private const double JoinTolerance = 0.001;

        /// <summary>
        /// The elements joined at the start (0) or the end (1) of a wall's location line, the wall itself
        /// first, as the host lists them: each other wall of the document whose location line passes
        /// through that end point (in its middle, a T join; or at its own end, where that wall allows
        /// joins too). Empty where joins are disallowed at that end or no other wall meets it.
        /// </summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            var joined = new ElementArray();
            var wall = Element as Wall;
            if (wall == null || wall.Document == null || !WallUtils.IsWallJoinAllowedAtEnd(wall, end))
                return joined;
            XYZ point = Curve.GetEndPoint(end);
            var others = new System.Collections.Generic.List<Element>();
            foreach (Element element in wall.Document.Elements)
            {
                var other = element as Wall;
                var curve = other == null || other.Id == wall.Id ? null : (other.Location as LocationCurve)?.Curve;
                if (curve == null || curve.Distance(point) > JoinTolerance)
                    continue;
                bool atStart = curve.GetEndPoint(0).DistanceTo(point) <= JoinTolerance;
                bool atEnd = curve.GetEndPoint(1).DistanceTo(point) <= JoinTolerance;
                if ((atStart && !WallUtils.IsWallJoinAllowedAtEnd(other, 0)) || (atEnd && !WallUtils.IsWallJoinAllowedAtEnd(other, 1)))
                    continue;
                others.Add(other);
            }
            if (others.Count > 0)
                joined.Append(wall);
            foreach (Element other in others)
                joined.Append(other);
            return joined;
        }

        public override bool Move(XYZ translation)
        {
            Curve = Curve.CreateTransformed(Transform.CreateTranslation(translation));
            return true;
        }

        public override bool Rotate(Line axis, double angle)
        {
            Curve = Curve.CreateTransformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
            return true;
        }
    }
}
