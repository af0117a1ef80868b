namespace NordeMex.ElementExtentions
{
    using Autodesk.Revit.DB;
    using System.Collections.Generic;

    /// <summary>
    /// Settings the element helpers share: parameters never copied from one element to another,
    /// and the names of the framing members' cut-angle parameters.
    /// </summary>
    public static class GlobalSettings
    {
        /// <summary>
        /// Ids of parameters that are not copied; the mark identifies one element, so a copy would
        /// duplicate it.
        /// </summary>
        public static List<int> DontCopySuchParameters = new List<int> { (int)BuiltInParameter.ALL_MODEL_MARK };

        public const string CUT_ANGLE_START = "Cut Angle Start";
        public const string CUT_ANGLE_END = "Cut Angle End";
    }
}
