// Stand-in for Autodesk.Revit.DB.View: a view of the model, with the elements it hides.
namespace Autodesk.Revit.DB
{
    public class View : Element
    {
    }
}
