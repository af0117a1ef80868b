using Autodesk.Revit.DB;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.ExplodeWall
{
    /// <summary>
    /// Snapshot of a door, window or foundation that a wall hosts, taken before the wall is split,
    /// so the instance can be placed again, flipped as it was, in one of the walls that replace it.
    /// </summary>
    public class FamilyInstanceInformation
    {
        private int familyInstanceId;
        public int FamilyInstanceId { get { return familyInstanceId; } }

        private FamilySymbol symbol;
        public FamilySymbol Symbol { get { return symbol; } }

        private XYZ point;
        public XYZ Point { get { return point; } }

        private Level level;
        public Level Level { get { return level; } }

        private bool facingFlipped;
        public bool FacingFlipped { get { return facingFlipped; } }

        private bool handFlipped;
        public bool HandFlipped { get { return handFlipped; } }

        public FamilyInstanceInformation(FamilyInstance familyInstance)
        {
            this.familyInstanceId = familyInstance.Id.IntegerValue;
            this.symbol = familyInstance.Symbol;
            this.point = ((LocationPoint)familyInstance.Location).Point;
            this.level = LevelUtils.Level(familyInstance);
            this.facingFlipped = familyInstance.FacingFlipped;
            this.handFlipped = familyInstance.HandFlipped;
        }
    }
}
