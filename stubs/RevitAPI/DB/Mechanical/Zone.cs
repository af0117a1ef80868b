// Stand-in for Autodesk.Revit.DB.Mechanical.Zone: an HVAC zone: a set of spaces.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Mechanical
{
    public class Zone : Element
    {
        public bool IsDefaultZone { get; set; }
    }
}
