// Stand-in for Autodesk.Revit.DB.ModelPathUtils: model paths to and from user-visible paths.
namespace Autodesk.Revit.DB
{
    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path)
        {
            return path.Path;
        }
    }
}
