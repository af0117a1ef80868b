/*
 * Names the shared parameter used for wall joining data and holds a helper that registers a shared
 * parameter for one category. The check method reads the component name but returns false in every
 * case.
 */
using System.Collections.Generic;
using Tallenex.Products;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;
using NordeMex.MepUtils;
using NordeMex.Utilities;

namespace FenveRex.Extentions.Common.Controls.Modify2MenuCommands
{
    public class WallJoinParameter
    {
        private const string WallJoinSharedParameter = "T4R_WallJoining_Data";
        public bool CheckIfWallJoinParameterIsAssignedToWalls()
        {
            var componentName = ConfigAppDomain.GetComponentName();
          
            return false;
        }

        /// <summary>
        /// Builds a single-entry definition map from the given name, type, group and category. It
        /// then has SharedParameters create the parameter in its shared file, under the named
        /// shared-parameter group.
        /// </summary>
        private static void CreateNewSharedParamter(Document doc, string parameterName, BuiltInParameterGroup parameterGroup, string sharedParameterGroup = "SortMark",ParameterType parameterType = ParameterType.Text, Category defaultCategory = null)
        {
            var selectedCategories = new CategorySet();
            selectedCategories.Insert(defaultCategory);

            var dict = new Dictionary<string, SharedParameters.Definition>();
            dict[parameterName] = new SharedParameters.Definition(parameterName, parameterType, selectedCategories, parameterGroup, false, false);
            SharedParameters.CreateSharedParametersNew(doc, SharedParameters.tools4RevitSharedFile, sharedParameterGroup, dict);
        }
    }
}
