/*
 * Decides whether a Revit element is a cap fitting by reading the part type stored on its family;
 * elements that are not family instances return false.
 */
using System;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;

namespace NordeMex.MepUtils
{
    public  class CapUtils
    {

        #region Get

        public static bool IsCap(Element element)
        {
            FamilyInstance familyInstance = element as FamilyInstance;
            if (familyInstance==null)
            {
                return false;
            }
            // Any exception while reading the symbol, family or parameter is written to the debug
            // log, and the method then falls through to false.
            try
            {
                 // The -1 default covers a missing parameter, so it never matches PartType.Cap.
                 int partType = ParameterUtils.GetParameterValueAsInteger(familyInstance.Symbol.Family, BuiltInParameter.FAMILY_CONTENT_PART_TYPE, -1);
                 if (partType==(int)PartType.Cap)
                 {
                     return true;
                 }

            }
            catch (Exception exception)
            {
                DebugUtils.WriteLine(" IsCap(Element element)  ", exception);
            }
            return false;
        }

        #endregion

    }
}
