// Stand-in for Revit's DisplayUnit enumeration (Autodesk.Revit.DB): whether a document shows
// metric or imperial units (Document.DisplayUnitSystem). Revit's documented values.
namespace Autodesk.Revit.DB
{
    public enum DisplayUnit
    {
        METRIC = 0,
        IMPERIAL = 1,
    }
}
