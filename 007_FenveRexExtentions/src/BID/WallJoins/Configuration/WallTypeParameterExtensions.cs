// Written from its callers (WallTypesXmlInformation: e.GetParameter(BuiltInParameter)): the built-in parameter
// of an element, through part 002's ParameterUtils.
using Autodesk.Revit.DB;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.BID.WallJoins.Configuration
{
    internal static class WallTypeParameterExtensions
    {
        public static Parameter GetParameter(this Element element, BuiltInParameter parameter)
        {
            return ParameterUtils.GetParameter(element, parameter);
        }
    }
}
