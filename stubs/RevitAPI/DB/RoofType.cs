// Stand-in for Autodesk.Revit.DB.RoofType: a roof type.
namespace Autodesk.Revit.DB
{
    public class RoofType : HostObjAttributes
    {
    }
}
