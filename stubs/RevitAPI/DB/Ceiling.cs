// Stand-in for Autodesk.Revit.DB.Ceiling: a ceiling.
namespace Autodesk.Revit.DB
{
    public class Ceiling : CeilingAndFloor
    {
    }
}
