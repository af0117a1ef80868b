using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Forms
{
    /// <summary>
    /// What the window updater gathers of a window to insert a matching element: its id, the name built from its
    /// type's size, that size, its host, its insertion point and the two points of a temporary line through it along
    /// the host wall's orientation.
    /// </summary>
    public class ElementInsertionInfo
    {
        public ElementId Id;
        public string Name;
        public double Length;
        public double Heigth;
        public Element Host;
        public XYZ InsertionPoint;
        public XYZ TempLinePoint1;
        public XYZ TempLinePoint2;
    }
}
