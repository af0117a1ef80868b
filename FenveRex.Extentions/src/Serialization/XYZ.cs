namespace FenveRex.Extentions.Serialization
{
    /// <summary>
    /// A point or vector that serializes to XML (the virtual grid's origin and axes): part 002's XYZPoint
    /// under the name the grid info gives it.
    /// </summary>
    public class XYZ : NordeMex.ElementUtils.StorageClasses.XYZPoint
    {
        public XYZ()
        {
        }

        public XYZ(Autodesk.Revit.DB.XYZ xyz) : base(xyz)
        {
        }
    }
}
