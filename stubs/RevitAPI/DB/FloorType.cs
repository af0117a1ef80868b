// Stand-in for Autodesk.Revit.DB.FloorType: a floor type.
namespace Autodesk.Revit.DB
{
    public class FloorType : HostObjAttributes
    {
        public bool IsFoundationSlab { get; set; }
    }
}
