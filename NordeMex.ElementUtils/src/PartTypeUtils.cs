/*
 * Resolves the Revit PartType of a family symbol, a family or an element. The symbol and element
 * overloads reduce their input to its Family and delegate to the Family overload, which reads the
 * integer FAMILY_CONTENT_PART_TYPE parameter and casts it to PartType. Every overload catches
 * exceptions, logs them and returns PartType.Undefined instead of throwing.
 */
using Autodesk.Revit.DB;
using System;

namespace NordeMex.ElementUtils
{
    public class PartTypeUtils
    {
        public static Autodesk.Revit.DB.PartType GetPartType(Autodesk.Revit.DB.FamilySymbol familySymbol)
        {
            try
            {
                // A null familySymbol throws here when .Family is read; the catch below logs it
                // and the method returns Undefined.
                return GetPartType(familySymbol.Family);
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return Autodesk.Revit.DB.PartType.Undefined;
        }

        public static Autodesk.Revit.DB.PartType GetPartType(Autodesk.Revit.DB.Family family)
        {
            Autodesk.Revit.DB.PartType output = Autodesk.Revit.DB.PartType.Undefined;

            try
            {
                int v = ParameterUtils.GetParameterValueAsInteger(family, Autodesk.Revit.DB.BuiltInParameter.FAMILY_CONTENT_PART_TYPE, -1);
                // -1 is the fallback passed above, so a missing or unreadable parameter leaves
                // output as Undefined. Any non-negative value is cast with no range check; for
                // example, 3 becomes (PartType)3.
                if (v >= 0)
                {
                    output = (Autodesk.Revit.DB.PartType)v;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetFamilyHostingBehavior(Autodesk.Revit.DB.Family family)  ", ex);
            }
            return output;
        }

        public static Autodesk.Revit.DB.PartType GetPartType(Autodesk.Revit.DB.Element element)
        {
            try
            {
                if (element == null)
                {
                    return Autodesk.Revit.DB.PartType.Undefined;
                }

                // Elements that are not FamilyInstance have no symbol to follow here, so they
                // return Undefined.
                Autodesk.Revit.DB.FamilyInstance fi = element as Autodesk.Revit.DB.FamilyInstance;
                if (fi == null)
                {
                    return Autodesk.Revit.DB.PartType.Undefined;
                }

                return GetPartType(fi.Symbol.Family);
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetPartType(Autodesk.Revit.DB.Element element)  ", ex);
            }
            return Autodesk.Revit.DB.PartType.Undefined;
        }
    }
}
