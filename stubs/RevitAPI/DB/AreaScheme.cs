// Stand-in for Autodesk.Revit.DB.AreaScheme: a scheme of areas (gross, rentable, ...), which area plans show.
namespace Autodesk.Revit.DB
{
    public class AreaScheme : Element
    {
    }
}
