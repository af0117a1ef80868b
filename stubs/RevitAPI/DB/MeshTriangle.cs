// Stand-in for Autodesk.Revit.DB.MeshTriangle (Revit API): the three vertices of one triangle of a mesh.
namespace Autodesk.Revit.DB
{
    public class MeshTriangle
    {
        private readonly XYZ[] _vertices;

        internal MeshTriangle(XYZ[] vertices)
        {
            _vertices = vertices;
        }

        public XYZ get_Vertex(int index) => _vertices[index];
    }
}
