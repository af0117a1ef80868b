// Stand-in for Autodesk.Revit.DB.ProjectInfo: the project information element of a document.
namespace Autodesk.Revit.DB
{
    public class ProjectInfo : Element
    {
    }
}
