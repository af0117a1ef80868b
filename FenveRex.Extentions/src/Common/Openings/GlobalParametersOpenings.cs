using System.Collections.Generic;

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// Names, category sets and switches of the cut-opening tools. Categories are held as the
    /// integer ids of Revit's built-in categories (Category.Id.IntegerValue), named beside each.
    /// </summary>
    public static class GlobalParametersOpenings
    {
        /// <summary>
        /// Why an element that crosses a host gets no opening; NotExcluded (0) means it gets one.
        /// </summary>
        public enum ExcludeReason
        {
            NotExcluded = 0,
            NotSupportedHost,
            HostIsFaceWall,
            ParallelToLocationLine,
            IntersectionNotFoundForLocationLine,
            IntersectingHorizontal_Not1Or2Found,
            IntersectingHorizontalHostNotVertical,
            IntersectingCylindrical,
            IntersectingRuledFace,
        }

        /// <summary>
        /// Edition switches of the opening search: PRO adds the checks along beams and orders two
        /// hits from the top; LIGHT leaves out the second search for insertion faces.
        /// </summary>
        public static bool PRO = true;
        public static bool LIGHT = false;

        // Grid columns
        public static string ChangeTypeOpeningFiledName = "ChangeTypeOpening";
        public static string ColumnName_DamperInfoWithChanges = "DamperInfoWithChanges";

        // Opening family parameters
        public static string b_ParameterName = "b";
        public static string h_ParameterName = "h";
        /// <summary>
        /// Only round openings have it.
        /// </summary>
        public static string D_ParameterName = "D";
        /// <summary>
        /// Read with GetMultiLanguageParameter, which takes several names separated by ';'.
        /// </summary>
        public static string ParameterName_Depth = "Depth";
        public static string ParameterName_CutOffset = "Cut Offset";
        public static string ParameterName_Additional_Top_Cut_Offset = "Additional Top Cut Offset";
        public static string ParameterName_Additional_Bottom_Cut_Offset = "Additional Bottom Cut Offset";

        public static string File_T4R_Cut_Opening_SharedParameters = "T4R_Cut_Opening_SharedParameters.txt";

        const int OST_Walls = -2000011;
        const int OST_Windows = -2000014;
        const int OST_Doors = -2000023;
        const int OST_Floors = -2000032;
        const int OST_Roofs = -2000035;
        const int OST_Ceilings = -2000038;
        const int OST_GenericModel = -2000151;
        const int OST_StructuralFoundation = -2001300;
        const int OST_StructuralFraming = -2001320;
        const int OST_StructuralColumns = -2001330;
        const int OST_DuctCurves = -2008000;
        const int OST_FlexDuctCurves = -2008020;
        const int OST_PipeCurves = -2008044;
        const int OST_CableTray = -2008130;
        const int OST_Conduit = -2008132;

        /// <summary>
        /// The MEP runs that cut openings.
        /// </summary>
        public static HashSet<int> predefinedCategoriesCutting = new HashSet<int>
        {
            OST_DuctCurves, OST_FlexDuctCurves, OST_PipeCurves, OST_CableTray, OST_Conduit,
        };

        /// <summary>
        /// Hosts whose openings are placed as in a floor.
        /// </summary>
        public static HashSet<int> predefinedHorizontalHostCategotries = new HashSet<int>
        {
            OST_Floors, OST_Roofs, OST_Ceilings, OST_StructuralFoundation,
        };

        /// <summary>
        /// The categories of the opening families that the tools place.
        /// </summary>
        public static HashSet<int> openingCategories = new HashSet<int>
        {
            OST_Windows, OST_GenericModel,
        };

        /// <summary>
        /// Windows and doors, which make their own openings in a host.
        /// </summary>
        public static HashSet<int> StructuralOpeningCategories = new HashSet<int>
        {
            OST_Windows, OST_Doors,
        };

        /// <summary>
        /// Every host that openings are cut in. Each call gives a new set.
        /// </summary>
        public static HashSet<int> PredefinedHostCategoriesToCut()
        {
            HashSet<int> result = new HashSet<int> { OST_Walls };
            result.UnionWith(predefinedHorizontalHostCategotries);
            result.UnionWith(predefinedColumnCategoriesToCut());
            return result;
        }

        /// <summary>
        /// Beams and columns, whose openings follow the member's location line. Each call gives a
        /// new set.
        /// </summary>
        public static HashSet<int> predefinedColumnCategoriesToCut()
        {
            return new HashSet<int> { OST_StructuralFraming, OST_StructuralColumns };
        }
    }
}
