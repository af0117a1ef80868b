/*
 * The contract for a host object's profile: its curve loop, profile curve and plane, the current
 * layer curve, and a settable profile that includes openings.
 */
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Calculate.Profile
{
    public interface IHostObjectProfile
    {
        Curve GetCurrentLayerCurve();

        Plane GetProfilePlane();

        CurveArray Profile { get; }

        Curve ProfileCurve { get; }

        Plane ProfilePlane { get; }

        CurveArray ProfileWithOpenings { get; set; }
    }
}
