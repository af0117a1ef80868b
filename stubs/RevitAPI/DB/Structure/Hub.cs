// Stand-in for Autodesk.Revit.DB.Structure.Hub: an analytical hub joining analytical models.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Structure
{
    public class Hub : Element
    {
    }
}
