/*
 * Reads compound-structure layers and thicknesses from Revit host objects and their types, and
 * collects sweep elements from a host's geometry. Floor thickness is the sum of the floor type's
 * layer widths, while wall thickness is read from the wall's Width. Each method catches its own
 * exceptions and returns null, 0 or a partial list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;

namespace NordeMex.ElementUtils
{
    public class CompoundStructureLayerUtils
    {
        public static CompoundStructure GetCompoundStructure(HostObjAttributes elementType)
        {
            try
            {
                if (elementType != null)
                    return elementType.GetCompoundStructure();
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        public static List<CompoundStructureLayer> GetCompoundStructureLayers(HostObjAttributes elementType)
        {
            try
            {
                if (elementType != null)
                {
                    CompoundStructure cs = elementType.GetCompoundStructure();
                    if (cs != null)
                    {
                        return cs.GetLayers().ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Passes the floor's type to the HostObjAttributes overload; a null floor throws inside
        /// the try and gives 0.
        /// </summary>
        public static double GetThicknessFromLayers(Floor floor)
        {
            try
            {
                return CompoundStructureLayerUtils.GetThicknessFromLayers(floor.FloorType);
            }
            catch { }
            return 0;
        }
        public static double GetThicknessFromLayers(Wall wall)
        {
            try
            {
                return wall.Width;
            }
            catch { }
            return 0;
        }
        /// <summary>
        /// A FloorType binds to the HostObjAttributes overload and sums layers; any other type is
        /// cast to WallType, and a non-wall type becomes null, throws on Width and returns 0.
        /// </summary>
        public static double GetThickness(HostObjAttributes hostType)
        {
            try
            {
                if (hostType is FloorType)
                    return CompoundStructureLayerUtils.GetThicknessFromLayers(hostType);
                return (hostType as WallType).Width;
            }
            catch
            {
            }
            return 0;
        }
        /// <summary>
        /// Anything that is not a Floor goes to the Wall overload, where a non-wall becomes null
        /// and yields 0.
        /// </summary>
        public static double GetThicknessFromLayerss(HostObject host)
        {
            try
            {
                if (host is Floor)
                    return CompoundStructureLayerUtils.GetThicknessFromLayers(host as Floor);
                return CompoundStructureLayerUtils.GetThicknessFromLayers(host as Wall);
            }
            catch
            {
            }
            return 0;
        }
        /// <summary>
        /// Adds layer widths in Revit internal units, e.g. layers of 0.05, 0.5 and 0.1 give 0.65; a
        /// type without a compound structure gets null layers, the loop throws, and 0 is returned.
        /// </summary>
        public static double GetThicknessFromLayers(HostObjAttributes element)
        {
            double th = 0;
            try
            {
                if (element != null)
                {
                    var layers = GetCompoundStructureLayers(element);
                    foreach (var layer in layers)
                    {
                        th += layer.Width;
                    }
                }
            }
            catch { }
            return th;
        }

        public static HostObjAttributes GetHostObjectType(HostObject host)
        {
            return ElementInfoUtils.GetObjectTypeAsElement(host, null) as HostObjAttributes;
        }
        /// <summary>
        /// Setting the view makes the geometry view-specific; instances whose symbol is in the
        /// Cornices category are kept, and any error stops the scan and returns what was found so
        /// far.
        /// </summary>
        public static List<Element> GetSweeps(HostObject host,View v)
        {
            List<Element> sweeps = new List<Element>();
            try
            {
                Options op = new Options();
                op.View = v;
                var g = host.get_Geometry(op);
                var famInstances = g.Where(x => x is GeometryInstance);
                foreach (GeometryInstance gi in famInstances)
                {
                    if (gi.Symbol != null &&gi.Symbol.Category.Id.IntegerValue== (int)BuiltInCategory.OST_Cornices)
                        sweeps.Add(gi.Symbol);
                }
            }
            catch { }

            return sweeps;
        }
    }
}
