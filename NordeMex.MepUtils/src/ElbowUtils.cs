/*
 * Tells whether a family instance is an elbow by checking that its MEP model is a mechanical
 * fitting with the elbow part type. A null instance, a model that is not a mechanical fitting, or
 * any exception gives false, and an exception is also written to the debug log.
 */
using System;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

using NordeMex.Geometry;

namespace NordeMex.MepUtils
{
    public class ElbowUtils
    {
        public static bool IsElbow(FamilyInstance fi)
        {
            try
            {
                if (fi != null)
                {
                    MechanicalFitting tmFitting = fi.MEPModel as MechanicalFitting;
                    if (tmFitting != null && tmFitting.PartType == Autodesk.Revit.DB.PartType.Elbow)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return false;
        }
    }
}
