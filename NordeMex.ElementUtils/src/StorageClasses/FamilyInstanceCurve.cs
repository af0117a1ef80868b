/*
 * Pairs a family instance with its driving curve and an optional point, and can write the curve's
 * angle with the horizontal plane into the instance's slope parameter.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Global;
using NordeMex.Geometry;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class FamilyInstanceCurve
    {
        public FamilyInstance InstanceElement;
        public Curve CurveOfInstance;
        public XYZ PointOfInstance;

        public double HorizontalSlopeAngle = 0;

        public FamilyInstanceCurve()
        {
        }

        public FamilyInstanceCurve(FamilyInstance instance, Curve curve)
        {
            InstanceElement = instance;
            CurveOfInstance = curve;
        }

        public FamilyInstanceCurve(FamilyInstance instance, Curve curve, XYZ point)
        {
            InstanceElement = instance;
            CurveOfInstance = curve;
            PointOfInstance = point;
        }

        public bool SetSlopeAngleForInstanceByHorizontalPlane()
        {
            try
            {
                // Both the curve and the instance must be set; otherwise nothing is written.
                if (CurveOfInstance != null && InstanceElement != null)
                {
                    // The curve is handed over as a Line; any exception from computing the angle
                    // or writing the parameter is swallowed by the empty catch.
                    ParameterUtils.SetParameterValue(InstanceElement, GlobalConstants.ParameterName_Slope, AngleUtils.GetAngleWithHorizontalPlain(CurveOfInstance as Line, true));
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
