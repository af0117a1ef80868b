/*
 * Resolves the elements that a Rebar refers to, its host and its RebarShape, through
 * CollectorUtils.GetElement. Both methods swallow exceptions and return null when the rebar is
 * null or the lookup fails.
 */
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils
{
    public class RebarUtils
    {
        public static Autodesk.Revit.DB.Element GetHost(Autodesk.Revit.DB.Structure.Rebar rebar)
        {
            Autodesk.Revit.DB.Element output = null;
            try
            {
                // The Document check comes before GetHostId because the host is looked up in the
                // rebar's own document.
                if (rebar != null && (rebar.Document != null))
                {
                    ElementId id = rebar.GetHostId();
                    if (id != null)
                    {
                        output = CollectorUtils.GetElement(rebar.Document, id);
                    }
                }
            }
            catch
            {
            }
            return output;
        }

        public static Autodesk.Revit.DB.Structure.RebarShape GetRebarShape(Autodesk.Revit.DB.Structure.Rebar rebar)
        {
            Autodesk.Revit.DB.Structure.RebarShape output = null;
            try
            {
                if (rebar != null && (rebar.RebarShapeId != null))
                {
                    // The as-cast yields null when the id points to an element that is not a
                    // RebarShape.
                    output = CollectorUtils.GetElement(rebar.Document, rebar.RebarShapeId) as Autodesk.Revit.DB.Structure.RebarShape;
                }
            }
            catch
            {
            }
            return output;
        }
    }
}
