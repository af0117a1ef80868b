/*
 * Mutable holder for three coordinates that converts to and from Revit's XYZ. Each conversion
 * builds a new XYZ from the current fields, so later changes to X, Y or Z do not reach XYZ values
 * already returned.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace NordeMex.ElementUtils.StorageClasses
{
    public  class XYZPoint
    {
        public double X;
        public double Y;
        public double Z;

        public Autodesk.Revit.DB.XYZ XYZ
        {
            get
            {
                return this.GetXYZ();
            }
        }

        public XYZPoint() { }

        public XYZPoint(Autodesk.Revit.DB.XYZ xyz)
        {
            X = xyz.X;
            Y = xyz.Y;
            Z = xyz.Z;
        }

        public XYZPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Autodesk.Revit.DB.XYZ GetXYZ()
        {
            return new XYZ(X, Y, Z);
        }

        public Autodesk.Revit.DB.XYZ GetXYZWithZ(double z)
        {
            return new XYZ(X, Y, z);
        }

        /// <summary>
        /// Shifts the point in place by the vector's components; a null vector leaves it unchanged.
        /// </summary>
        public void AddTranslationVec(XYZPoint transaltionVec)
        {
            if (transaltionVec != null)
            {
                X = X + transaltionVec.X;
                Y = Y + transaltionVec.Y;
                Z = Z + transaltionVec.Z;
            }
        }
    }
}
