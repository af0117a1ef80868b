// Stand-in for Revit's FormatValueOptions (Autodesk.Revit.DB): options for
// UnitFormatUtils.FormatValueToString.
namespace Autodesk.Revit.DB
{
    public class FormatValueOptions
    {
        /// <summary>When true, the unit symbol of the display unit follows the number.</summary>
        public bool AppendUnitSymbol { get; set; }
    }
}
