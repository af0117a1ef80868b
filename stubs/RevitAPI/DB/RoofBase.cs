// Stand-in for Autodesk.Revit.DB.RoofBase: the base of roofs.
namespace Autodesk.Revit.DB
{
    public class RoofBase : HostObject
    {
        public RoofType RoofType
        {
            get { return Document == null ? null : Document.GetElement(GetTypeId()) as RoofType; }
        }
    }
}
