// Stand-in for Autodesk.Revit.DB.ConnectorElement (Revit): a connector as it is drawn in a family
// document.
namespace Autodesk.Revit.DB
{
    public class ConnectorElement : Element
    {
        public ConnectorProfileType Shape { get; set; }
    }
}
