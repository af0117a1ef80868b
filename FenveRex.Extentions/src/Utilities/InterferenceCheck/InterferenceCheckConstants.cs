/*
 * Holds shared name strings for the interference check: four dimension parameter names (width,
 * height, radius, depth) and nine field names such as Guid, RuleName, Shape and Active. Each one
 * is a public static field that is not readonly, so any assignment at runtime changes the value
 * every reader sees afterwards. The constructor does nothing, and no instance members exist, so
 * callers read the values through the class name.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Utilities.InterferenceCheckUtilitiesSelectionMethods;
using System.Windows.Forms;
using FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun;
using FenveRex.Extentions.Utilities.InterferenceCheck.Enums;
using FenveRex.Extentions.Utilities.InterferenceCheck.Controllers;

namespace FenveRex.Extentions.Utilities.InterferenceCheck
{
    public class InterferenceCheckConstants
    {
        public InterferenceCheckConstants() 
        {
        }
        #region Solid Active Category Columns' Name
        /// <summary>
        /// Each value is the exact text of a name, compared as written, so a change in case or
        /// spelling changes which parameter a lookup finds.
        /// </summary>
        public static string Width_ParameterName = "Width";
        public static string Height_ParameterName = "Height";
        public static string Radius_ParameterName = "Radius";
        public static string Depth_ParameterName = "Depth";
        #endregion

        #region Excel File Column's Name
        /// <summary>
        /// The two related-category fields differ only by the trailing digit, so a reader needs
        /// both names to tell the two columns apart.
        /// </summary>
        public static string Guid_FieldName = "Guid";
        public static string RuleParameterSet_FieldName = "RuleParameterSet";
        public static string RelatedCategory_FieldName = "RelatedCategory";
        public static string RelatedCategory1_FieldName = "RelatedCategory1";
        public static string RuleName_FieldName = "RuleName";
        public static string InsertFamilyType_FieldName = "InsertFamilyType";
        public static string FunctionName_FieldName = "FunctionName";
        public static string Shape_FieldName = "Shape";
        public static string Active_FieldName = "Active";
        #endregion
    }
}
