// Stand-in for Autodesk.Revit.DB.ProjectLocation (Revit API): the document's place in the shared
// coordinates. The model file sets none, so shared and internal coordinates coincide.
namespace Autodesk.Revit.DB
{
    public class ProjectLocation
    {
        public Transform GetTotalTransform()
        {
            return Transform.Identity;
        }
    }
}
