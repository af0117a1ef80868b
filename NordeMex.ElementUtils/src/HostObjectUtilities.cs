using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using NordeMex.Geometry;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Each method handles only the host kinds it tests for and returns null (or false) for other
    /// kinds, null input or any thrown exception.
    /// </summary>
    public class HostObjectUtilities
    {
        /// <summary>
        /// This method returns host object normal. For all the host objects normal means
        /// Wall: Wall Orientation Vector
        /// Floor: Slope Direction
        /// </summary>
        /// <param name="hostObject">Host Object</param>
        /// <returns>Returns host object Normal</returns>
        public static XYZ GetHostObjectNormal(HostObject hostObject)
        {
            try
            {
                if (hostObject != null)
                {
                    if (hostObject is Wall)
                    {
                        // Wall.Orientation is the wall's exterior-facing direction, and it flips
                        // when the wall is flipped.
                        return (hostObject as Wall).Orientation;
                    }
                    else if (hostObject is Floor)
                    {
                        return FloorUtils.GetFloorNormal(hostObject as Floor);
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// This method returns up vector for host object. For all the host objects VectorToTop means
        /// Wall: BasisZ
        /// Floor: Vector from Slab Start To End
        /// </summary>
        /// <param name="hostObject">Host Object</param>
        /// <returns>Returns up vector of the host object</returns>
        public static XYZ GetHostObjectUpVector(HostObject hostObject)
        {
            try
            {
                if (hostObject != null)
                {
                    if (hostObject is Wall)
                    {
                        // Walls are treated as vertical, so world Z is used without looking at the
                        // wall's geometry.
                        return XYZ.BasisZ;
                    }
                    else if (hostObject is Floor)
                    {
                        return FloorUtils.GetFloorStartToEndDirection(hostObject as Floor);
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Thsi method returns vector that goes from bottom of the hostObject to Top. For all the Host Object VectorToTop means
        /// Wall: BasisZ
        /// Floor: Vector that goes from bottom of the slab to top of the slab
        /// </summary>
        /// <param name="hostObject">Host Object</param>
        /// <returns>Returns vector that goes towards top of the hostObject</returns>
        public static XYZ GetHostObjectBottomToTopVector(HostObject hostObject)
        {
            try
            {
                if (hostObject != null)
                {
                    if (hostObject is Wall)
                    {
                        return XYZ.BasisZ;
                    }
                    else if (hostObject is Floor)
                    {
                        // For a floor this is start-to-end × normal. If either call returns null,
                        // CrossProduct throws and the catch yields null. The sign follows the
                        // operand order, so swapping them reverses the vector.
                        return (GetHostObjectStartToendDirection(hostObject).CrossProduct(GetHostObjectNormal(hostObject)));
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// This method is used to find Vector that goes from bottom of the slab to Top for PartBinding
        /// </summary>
        /// <param name="hostObject">Host Object upon which PartBinding is done</param>
        /// <returns>Up Vector used by PartBinding</returns>
        public static XYZ GetHostObjectBottomToTopVectorForPartBinding(HostObject hostObject)
        {
            try
            {
                if (hostObject != null)
                {
                    if (hostObject is Wall)
                    {
                        return XYZ.BasisZ;
                    }
                    else if (hostObject is Floor)
                    {
                        // This matches GetHostObjectUpVector, not GetHostObjectBottomToTopVector,
                        // so the two give different vectors for floors.
                        return FloorUtils.GetFloorStartToEndDirection(hostObject as Floor);
                    }
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// This method returns type of Host object
        /// </summary>
        /// <param name="hostObject">Hosting familiy instance</param>
        /// <returns>Returns host object type</returns>
        public static HostObjAttributes GetHostObjectType(HostObject hostObject)
        {
            try
            {
                // No null check is needed here, because "is" is false for null and the method
                // falls through to return null.
                if (hostObject is Wall)
                {
                    return (hostObject as Wall).WallType;
                }
                else if (hostObject is Floor)
                {
                    return (hostObject as Floor).FloorType;
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// This returns host object plane containing host object surface and origin
        /// </summary>
        /// <param name="frameHost">Host Object</param>
        /// <returns>Returns host object plane</returns>
        public static Plane GetHostObjectPlane(HostObject frameHost)
        {
            Plane retPlane = null;
            try
            {
                // A null normal or origin (for example a ceiling or roof) makes the Plane
                // constructor throw, and the catch returns null.
                XYZ normal = GetHostObjectNormal(frameHost);
                //find out origin
                XYZ origin = GetHostObjectOrigin(frameHost);
                //create new plane
                return new Plane(normal, origin);
            }
            catch
            {
            }
            return retPlane;
        }

        /// <summary>
        /// This method returns the origin of the host object
        /// </summary>
        /// <param name="frameHost">Hosting object</param>
        /// <returns>Returns start point of the wall location line, or the projection point of the floor. Other scenarios return null</returns>
        public static XYZ GetHostObjectOrigin(HostObject frameHost)
        {
            try
            {
                if (frameHost is Wall)
                {
                    Wall wall = frameHost as Wall;
                    // Index 0 is the start of the wall's location curve. For a flipped or reversed
                    // wall this is the other physical end.
                    return CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0);
                }
                else if (frameHost is Floor)
                {
                    Floor floor = frameHost as Floor;
                    // XYZ.Zero is projected vertically onto the top face, so the origin is the
                    // point on the top face directly above or below the model origin in plan.
                    var vect = XYZ.Zero;
                    return floor.GetVerticalProjectionPoint(vect, FloorFace.Top);
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// This method is used to calculate origin for Ceiling, AutodeskFloor and wall
        /// Not for RoofBase as these can have complex geometry
        /// </summary>
        /// <param name="hostObject">Host Object</param>
        /// <returns>Returns Origin</returns>
        public static XYZ GetHostObjectOriginIncludingCeiling(HostObject hostObject)
        {
            try
            {
                if (hostObject is Wall)
                {
                    Wall wall = hostObject as Wall;
                    return CurveUtils.GetEndPoint(LocationUtils.GetLocationCurveCurve(wall), 0);
                }
                else if (hostObject is Floor)
                {
                    Floor floor = hostObject as Floor;
                    var vect = XYZ.Zero;
                    return floor.GetVerticalProjectionPoint(vect, FloorFace.Top);
                }
                else if (hostObject is Ceiling)
                {
                    //get first top face
                    var faces = FloorUtils.GetPlanarFaces(hostObject,FloorUtils.LayerType.Top);
                    // Ceilings may expose no planar top faces, so the bottom faces are tried
                    // before giving up.
                    if (faces == null || (faces != null && faces.Count == 0))
                    {
                        faces = FloorUtils.GetPlanarFaces(hostObject, FloorUtils.LayerType.Bottom);
                    }
                    if (faces != null && faces.Count > 0)
                    {
                       // Only the first face's origin is used, so with several faces the result
                       // depends on the order the faces are returned.
                       return faces[0].Origin;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// This method is used to get Start To End direction for wall and floors
        /// </summary>
        /// <param name="frameHost">Host Object</param>
        /// <returns>Returns Start To End direction</returns>
        public static XYZ GetHostObjectStartToendDirection(HostObject frameHost)
        {
            try
            {
                if (frameHost is Wall)
                {
                    return LocationUtils.GetVectorOfElementLocationLine(frameHost as Wall);
                }
                else
                {
                    // Every non-wall lands here. A ceiling or roof gives a null cast that is
                    // passed to FloorUtils, so the result depends on how that method handles null
                    // or throws.
                    return FloorUtils.GetFloorStartToEndDirection(frameHost as Floor);
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// This method identifies if the host object is a bearing or not
        /// </summary>
        /// <param name="frameHost">Host element</param>
        /// <returns>Returns whether host element is bearing or not</returns>
        public static bool IsBearing(HostObject frameHost)
        {
            try
            {
                if (frameHost is Wall)
                {
                    Wall wall = frameHost as Wall;
                    // Only walls are checked. Floors and all other hosts report false even if they
                    // are structural.
                    return wall.StructuralUsage == StructuralWallUsage.Bearing;
                }
            }
            catch { }
            return false;
        }
    }
}
