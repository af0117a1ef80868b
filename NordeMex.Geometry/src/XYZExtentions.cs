using Autodesk.Revit.DB;

namespace NordeMex.Geometry
{
    /// <summary>
    /// Vector helpers called on the vector itself (the form that 007 calls; the work is VectorUtils').
    /// </summary>
    public static class XYZExtentions
    {
        public static VectorDirection GetVectorDirection(this XYZ mainVector, XYZ sideVector)
        {
            return VectorUtils.GetVectorDirection(mainVector, sideVector);
        }
    }
}
