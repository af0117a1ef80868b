// Stand-in for Autodesk.Revit.DB.FaceWall (Revit): a wall made on the face of a mass (a model file gives
// it with class="FaceWall").
namespace Autodesk.Revit.DB
{
    public class FaceWall : HostObject
    {
        internal FaceWall() { }
    }
}
