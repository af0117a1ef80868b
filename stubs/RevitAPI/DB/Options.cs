// Stand-in for Autodesk.Revit.DB.Options (Revit API): how element geometry is asked for.
namespace Autodesk.Revit.DB
{
    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public bool IncludeNonVisibleObjects { get; set; }
        public View View { get; set; }
    }
}
