// Stand-in for Autodesk.Revit.DB.FilterRule: a test of one parameter value.
namespace Autodesk.Revit.DB
{
    public abstract class FilterRule
    {
        internal abstract bool Matches(Element element);
    }
}
