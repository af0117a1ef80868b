using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using NordeMex.ElementUtils;

namespace FenveRex.Extentions.MEP.Common
{
    /// <summary>
    /// Lets hangers be picked: family instances with the "Connection Rotated" parameter. With
    /// allowHosts also what hangers are put on: MEP curves and generic-model families.
    /// </summary>
    public class ConnectionRotatedFilter : ISelectionFilter
    {
        private readonly bool _allowHosts;

        public ConnectionRotatedFilter(bool allowHosts)
        {
            _allowHosts = allowHosts;
        }

        public bool AllowElement(Element elem)
        {
            try
            {
                FamilyInstance fi = elem as FamilyInstance;
                if (fi != null)
                {
                    bool byType = false;
                    if (fi.GetParameter_InstanceOrType(HangersManager.ConnectionRotated_ParameterName, ref byType) != null)
                        return true;
                    return _allowHosts && fi.Category != null && fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel;
                }
                return _allowHosts && elem is MEPCurve;
            }
            catch { }
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
