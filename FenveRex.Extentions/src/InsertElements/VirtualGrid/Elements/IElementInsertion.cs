using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.InsertElements.VirtualGrid.Elements
{
    /// <summary>
    /// Places one family instance of a group at a grid cell (1-based indexes x, y), by the
    /// family's hosting: free, on a wall, on the floor, ceiling or roof below or above the point, or
    /// on a face. The hosted variants add what they placed to inserted; nothing when no host is found.
    /// </summary>
    public interface IElementInsertion
    {
        bool WallBased { get; set; }
        Element Host { get; set; }
        Floor TmpFloor { get; set; }

        InsertedElement AddNoneSingle(Document doc, XYZ point, FamilySymbol fs, int x, int y, Level level);

        void AddWallSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Wall wall, XYZ spaceMidPoint, Level level);

        void AddFloorSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Level level, Outline spaceOutline);

        void AddCeilingSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Level level, Outline spaceOutline);

        void AddRoofSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Level level, Outline spaceOutline);

        void AddFaceSingle(Document doc, FamilySymbol fs, List<InsertedElement> inserted, bool searchLinked, Document hostDocument,
            XYZ point, XYZ hostPoint, int x, int y, Level level, FilteredElementCollector hostCollector);
    }
}
