/*
 * Kinds of element geometry: solid or instance, with zero meaning undefined.
 */
namespace NordeMex.Geometry
{
    public enum ElementGeometryType
    {
        Undefined = 0,
        Solid = 1,
        Instance = 2
    }
}
