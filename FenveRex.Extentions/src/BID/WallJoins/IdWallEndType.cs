/*
 * Pairs a wall's element id, kept as a plain integer, with which end of that wall is meant.
 * GetWall turns the pair back into a Wall within a given document.
 */
using FenveRex.Extentions.BID.WallJoins.Enums;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.BID.WallJoins
{
    public class IdWallEndType
    {
        public int IdInt;
        public WallEndType EndType;

        public IdWallEndType()
        {
        }

        public IdWallEndType(ElementId id, WallEndType endType)
        {
            this.IdInt = id.IntegerValue;
            this.EndType = endType;
        }

        public Wall GetWall(Document doc)
        {
            return WallUtilities.GetWall(new ElementId(IdInt),doc);
        }
    }
}
