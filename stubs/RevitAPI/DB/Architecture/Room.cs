// Stand-in for Autodesk.Revit.DB.Architecture.Room: a room.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
    }
}
