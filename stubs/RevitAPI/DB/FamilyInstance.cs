// Stand-in for Autodesk.Revit.DB.FamilyInstance: a placed instance of a family symbol. Its hand and
// facing directions follow the rotation of its location point and its flips; the rooms and spaces
// it stands in are looked up in the document.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
        // How far on each side of a door or window its from and to rooms are looked for.
        private const double RoomSideDistance = 1.0;

        internal readonly List<ElementId> CopingIds = new List<ElementId>();

        public FamilySymbol Symbol
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as FamilySymbol; }
            set { SetTypeId(value.Id); }
        }

        public Element Host { get; set; }

        public Reference HostFace { get; set; }

        public Element SuperComponent { get; set; }

        public StructuralType StructuralType { get; set; }

        public StructuralInstanceUsage StructuralUsage { get; set; }

        public bool FacingFlipped { get; private set; }

        public bool HandFlipped { get; set; }

        public bool CanFlipFacing { get; set; } = true;

        public XYZ HandOrientation
        {
            get
            {
                double rotation = Rotation();
                var hand = new XYZ(Math.Cos(rotation), Math.Sin(rotation), 0);
                return HandFlipped ? hand.Negate() : hand;
            }
        }

        public XYZ FacingOrientation
        {
            get
            {
                double rotation = Rotation();
                var facing = new XYZ(-Math.Sin(rotation), Math.Cos(rotation), 0);
                return FacingFlipped ? facing.Negate() : facing;
            }
        }

        public Room Room
        {
            get { return get_Room(null); }
        }

        public Room FromRoom
        {
            get { return get_FromRoom(null); }
        }

        public Room ToRoom
        {
            get { return get_ToRoom(null); }
        }

        public Space Space
        {
            get { return Point() == null ? null : Document.GetSpaceAtPoint(Point()); }
        }

        public bool flipFacing()
        {
            if (!CanFlipFacing)
                return false;
            Document.EnsureModifiable();
            FacingFlipped = !FacingFlipped;
            return true;
        }

        public Room get_Room(Phase phase)
        {
            return Point() == null ? null : Document.GetRoomAtPoint(Point(), phase);
        }

        // The room on the side the instance faces away from.
        public Room get_FromRoom(Phase phase)
        {
            return Point() == null ? null : Document.GetRoomAtPoint(Point() + FacingOrientation * RoomSideDistance, phase);
        }

        // The room on the side the instance faces.
        public Room get_ToRoom(Phase phase)
        {
            return Point() == null ? null : Document.GetRoomAtPoint(Point() - FacingOrientation * RoomSideDistance, phase);
        }

        public ICollection<ElementId> GetSubComponentIds()
        {
            return Document.Elements.OfType<FamilyInstance>().Where(f => f.SuperComponent == this).Select(f => f.Id).ToList();
        }

        public ICollection<ElementId> GetCopingIds()
        {
            return CopingIds.Where(id => Document.GetElement(id) != null).ToList();
        }

        public override Transform GetTransform()
        {
            var transform = Transform.Identity;
            transform.Origin = Point() ?? XYZ.Zero;
            transform.BasisX = HandOrientation;
            transform.BasisY = FacingOrientation;
            transform.BasisZ = XYZ.BasisZ;
            return transform;
        }

        private XYZ Point()
        {
            var location = Location as LocationPoint;
            if (location != null)
                return location.Point;
            var curve = Location as LocationCurve;
            return curve == null ? null : curve.Curve.Evaluate(0.5, true);
        }

        private double Rotation()
        {
            var location = Location as LocationPoint;
            return location == null ? 0 : location.Rotation;
        }
    }
}
