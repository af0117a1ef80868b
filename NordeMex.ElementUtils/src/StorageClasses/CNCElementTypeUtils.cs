/*
 * Extension methods that sort CNCElementType values into two groups.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Global;

namespace NordeMex.ElementUtils.StorageClasses
{
    public static class CNCElementTypeUtils
    {
        /// <summary>
        /// True only for stud and web; every other enum value, including plate and chord, falls
        /// through to false.
        /// </summary>
        public static bool IsStud(this CNCElementType elementType)
        {
            if (elementType == CNCElementType.stud || elementType == CNCElementType.web)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for plate and chord; stud, web and any other value return false.
        /// </summary>
        public static bool IsPlate(this CNCElementType elementType)
        {
            if (elementType == CNCElementType.plate || elementType == CNCElementType.chord)
            {
                return true;
            }
            return false;
        }
    }
}
